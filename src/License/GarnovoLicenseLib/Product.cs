/*
 * A mutable product record with id, name, type number and description. The constructor sets all
 * four, and each can be changed through its property.
 */
using System;

namespace Garnovo.License.GarnovoLicenseLib {
    //製品
    public class Product {
        private string _id;
        private string _name;
        private string _typeNum;
        private string _description;
    
        public Product(string id_, string name_, string typeNum_, string description_) {
            _id = id_;
            _name = name_;
            _typeNum = typeNum_;
            _description = description_;
        }

        public string Id {
            get { return _id; }
            set { _id = value; }
        }

        public string Name {
            get { return _name; }
            set { _name = value; }
        }

        public string TypeNum {
            get { return _typeNum; }
            set { _typeNum = value; }
        }

        public string Description {
            get { return _description; }
            set { _description = value; }
        }

        public override string ToString() {
            // Renders as "Id: Name", for example "1001: Remote Whiteboard Sharing" for the
            // repository's entry.
            return String.Format("{0}: {1}", this.Id, this.Name);
        }
    }
}

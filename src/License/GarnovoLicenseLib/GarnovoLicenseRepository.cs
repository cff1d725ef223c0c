/*
 * Holds a static, mutable list of products that the static constructor creates and fills once
 * before first use. Callers share and can modify the same list.
 */
using System.Collections.Generic;

namespace Garnovo.License.GarnovoLicenseLib {
    public static class GarnovoLicenseRepository {
        private static readonly List<Product> _productList;

        // ----------------------------------------------------------
        public static List<Product> ProductList { get { return _productList; } }

        // ----------------------------------------------------------
        static GarnovoLicenseRepository() {
            _productList = new List<Product>();
            Initialize();
        }

        // ----------------------------------------------------------
        public static void Initialize() {
            // Appends without checking for an existing entry, so calling Initialize again adds a
            // duplicate "1001".
            ProductList.Add(new Product("1001", "Remote Whiteboard Sharing", "B33", ""));
        }
    }

}

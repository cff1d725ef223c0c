/*
 * Test view model that exposes server and client progress, speed, status, role and addresses for
 * binding. Each setter stores the value and then raises PropertyChanged with the property's name,
 * even when the value is unchanged. The constructor seeds the defaults.
 */
using System;
using System.ComponentModel;
using System.Net;
using Garnovo.IwbNetworkChecker.Define;

namespace Garnovo.IwbNetworkChecker.View {
    /// <summary>
    /// Plain INotifyPropertyChanged implementation with no validation; rules such as progress not
    /// exceeding its maximum are left to callers.
    /// </summary>
    internal class TestVM : INotifyPropertyChanged {
        /// <summary>
        /// Backing fields. Only the matching property setters write them, so every change goes
        /// through a notification.
        /// </summary>
        private uint _server_progress_max;
        private uint _client_progress_max;
        private uint _server_progress;
        private uint _client_progress;
        private double _server_speed;
        private double _client_speed;
        private ProcessProgress _status;
        private Role _start_role;
        private IPAddress _server_address;
        private IPAddress _client_address;

        public event PropertyChangedEventHandler PropertyChanged;
        public uint ServerProgressMax {
            get {
                return _server_progress_max;
            }
            set {
                _server_progress_max = value;
                RaisePropertyChangedEvent(this, "ServerProgressMax");
            }
        }
        public uint ClientProgressMax {
            get {
                return _client_progress_max;
            }
            set {
                _client_progress_max = value;
                RaisePropertyChangedEvent(this, "ClientProgressMax");
            }
        }
        /// <summary>
        /// Listeners compare the event's name string, so it must match the property name exactly.
        /// </summary>
        public uint ServerProgress {
            get {
                return _server_progress;
            }
            set {
                _server_progress = value;
                RaisePropertyChangedEvent(this, "ServerProgress");
            }
        }
        public uint ClientProgress {
            get {
                return _client_progress;
            }
            set {
                _client_progress = value;
                RaisePropertyChangedEvent(this, "ClientProgress");
            }
        }
        public double ServerSpeed {
            get {
                return _server_speed;
            }
            set {
                _server_speed = value;
                RaisePropertyChangedEvent(this, "ServerSpeed");
            }
        }
        public double ClientSpeed {
            get {
                return _client_speed;
            }
            set {
                _client_speed = value;
                RaisePropertyChangedEvent(this, "ClientSpeed");
            }
        }

        public ProcessProgress Status {
            get {
                return _status;
            }
            set {
                _status = value;
                RaisePropertyChangedEvent(this, "Status");
            }
        }

        public Role StartRole {
            get {
                return _start_role;
            }
            set {
                _start_role = value;
                RaisePropertyChangedEvent(this, "StartRole");
            }
        }

        /// <summary>
        /// IPAddress is a reference type, so null is a valid value for either address.
        /// </summary>
        public IPAddress ServerAddress {
            get {
                return _server_address;
            }
            set {
                _server_address = value;
                RaisePropertyChangedEvent(this, "ServerAddress");
            }
        }

        public IPAddress ClientAddress {
            get {
                return _client_address;
            }
            set {
                _client_address = value;
                RaisePropertyChangedEvent(this, "ClientAddress");
            }
        }


        /// <summary>
        /// Sets defaults through the properties. Each one raises the event, but nothing can be
        /// subscribed yet during construction, so no handler runs.
        /// </summary>
        public TestVM() {
            // initialize the main progress bar
            ServerProgressMax = 7;
            ClientProgressMax = 7;

            ServerProgress = 0;
            ClientProgress = 0;
            ServerSpeed = 0;
            ClientSpeed = 0;

            Status = ProcessProgress.P0th;
            StartRole = Role.Server;

            // The server address defaults to the loopback address and the client address to null
            // until one is set.
            ServerAddress = new IPAddress(new Byte[] {
                127, 0, 0, 1
            });
            ClientAddress = null;
        }

        /// <summary>
        /// Checks for subscribers before invoking, so raising with none attached does nothing
        /// instead of throwing.
        /// </summary>
        private void RaisePropertyChangedEvent(object obj, string name) {
            if (PropertyChanged != null) {
                PropertyChanged(obj, new PropertyChangedEventArgs(name));
            }
        }
    }
}

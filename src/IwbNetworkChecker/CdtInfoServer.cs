/*
 * Runs one HTTP measurement endpoint on a given port and tracks the state of the client being
 * measured there as bindable properties. It reuses InformationServer, whose handlers answer the
 * requests, and adds its own GET handler on the same underlying server. That handler records the
 * client address, reads the size and speed query values, and ends the job when the termination
 * size code arrives. An optional one-shot timer, rearmed on Start and on every GET, fails the job
 * when no request arrives within the configured server timeout. Port-bind and URL ACL errors also
 * fail the job, and a bind error additionally records a message for the affected port.
 */
using Garnovo.IwbNetworkChecker;
using Garnovo.Remote.Http;
using Garnovo.Remote.Info;
using Garnovo.Remote.Network;
using System;
using System.ComponentModel;
using System.Threading;
using System.Net;
using System.Text.RegularExpressions;

namespace Garnovo.IwbNetworkChecker {
    class CdtInfoServer : InformationServer, INotifyPropertyChanged {
        #region static

        static readonly Logger _logger = new Logger(typeof(CdtInfoServer).Name);

        #endregion

        #region bindables

        /// <summary>
        /// Every setter in this region raises PropertyChanged with the matching PropName constant,
        /// so a bound UI sees every assignment, even one that leaves the value unchanged.
        /// </summary>
        uint _connection_count = 0;
        public uint ConnectionCount {
            get { return _connection_count; }
            set {
                _connection_count = value;
                OnPropertyChanged(PropName.CONNECTION_COUNT);
            }
        }

        Define.JobStatus _status;
        public Define.JobStatus Status {
            get { return _status; }
            set {
                _status = value;
                OnPropertyChanged(PropName.STATUS);
            }
        }

        IPAddress _address = null;
        public IPAddress ClientAddress {
            get { return _address; }
            set {
                _address = value;
                OnPropertyChanged(PropName.CLIENT_ADDRESS);
            }
        }

        double _speed = 0;
        public double Speed {
            get { return _speed; }
            set {
                _speed = value;
                OnPropertyChanged(PropName.SPEED);
            }
        }
        #endregion

        #region member

        OnConnectDelegate _on_connect_delegate;
        /// <summary>
        /// _time_out decides whether reset_timer arms a timer at all. _timer_lock guards creating
        /// and disposing _timeouter, because the timer callback runs on a thread-pool thread while
        /// GET handlers may run on others.
        /// </summary>
        bool _time_out = false;
        Timer _timeouter = null;
        readonly object _timer_lock = new object();
        Report _report = null;

        public Define.TargetPort TargetPort { get; set; }

        public string PortName { get; set; }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        ///  コンストラクタ
        /// </summary>
        /// <param name="type">使用するポートの所有者</param>
        /// <param name="name">使用するポートのポート名</param>
        /// <param name="port">使用するポート番号</param>
        /// <param name="handler">接続ハンドラ（NULLならナシ、処理中通知）</param>
        public CdtInfoServer(bool time_out, Define.TargetPort type, string name, int port,
          OnConnectDelegate handler = null) : base(port) {

            TargetPort = type;
            PortName = name;
            _time_out = time_out;
            _on_connect_delegate = handler;
            _report = new Report();
            // NaN means no speed has been reported yet; only a speed-code request carrying a speed
            // value replaces it.
            Speed = double.NaN;
            Status = Define.JobStatus.Prepare;
            // These handlers join the HttpServer events that the base constructor already hooked,
            // so the base handler answers each GET and OnGet here only tracks state. The error
            // events are hooked on the server directly rather than through the base class's
            // re-raised events.
            _server.OnGet += OnGet;
            _server.OnPost += OnPost;
            _server.OnPortBoundError += ProcessPortBoundErrorHandler;
            _server.OnUrlAclError += UrlAclErrorHandler;
            _logger.Info("start wait... : " + PortName);
        }

        /// <summary>
        /// Receives the port and a success flag.
        /// </summary>
        public delegate void OnConnectDelegate(Define.TargetPort port, bool result);

        #region public method

        /// <summary>
        /// The timer is armed before the server starts listening, so the timeout also covers the
        /// wait for the first request.
        /// </summary>
        public void Start() {
            reset_timer();
            base.Start();
        }

        #endregion
        #region private method

        private void OnGet(object sender, HttpEventArgs e) {
            _logger.Info("server received GET...");
            var request = e.Request;
            ClientAddress = request.RemoteEndPoint.Address;
            reset_timer();
            Status = Define.JobStatus.Running;

            // Only download requests are examined further; any other GET still refreshes the
            // client address, timer and Running status above.
            if (request.Url.AbsolutePath.StartsWith(Url.DOWNLOAD)) {
                uint size = 0;
                // For a query ?size=12500 the group yields 12500. Without a match, or when the
                // digits overflow a uint, size stays 0.
                Regex rgx = new Regex("\\?size=(\\d+)");
                Match m = rgx.Match(request.Url.ToString());
                if (m.Success) {
                    UInt32.TryParse(m.Groups[1].ToString(), out size);
                }
                _report.ReceiveRequest(PortName, (int)size);
                _logger.Debug(" GET DOWNLOAD option(size) : " + size);
                // The termination code stops the timer and server and marks the job Finished. The
                // speed code instead carries the client's measured speed in a separate speed query
                // value.
                if (size == Define.SizeCode.TERMINATION_CODE) {
                    terminate(Define.JobStatus.Finished);
                } else if (size == Define.SizeCode.INDICATE_SPEED_CODE) {
                    uint speed = 0;
                    Regex rgx2 = new Regex("\\&speed=(\\d+)");
                    Match m2 = rgx2.Match(request.Url.ToString());
                    if (m2.Success) {
                        // A speed value that fails to parse leaves speed at 0, which is still
                        // assigned because the pattern matched.
                        UInt32.TryParse(m2.Groups[1].ToString(), out speed);
                        Speed = speed;
                    }
                }
                // The callback runs for every download GET, including termination and speed
                // reports, and always with true.
                if (_on_connect_delegate != null) {
                    _on_connect_delegate(TargetPort, true);
                }
            }
        }

        private void OnPost(object sender, HttpEventArgs e) {
            _logger.Debug("server received POST...");
        }

        private void terminate(Define.JobStatus stat) {
            stop_timer();
            // Stop halts the shared HttpServer, so later requests reach neither handler.
            Stop();
            Status = stat;
            _logger.Info("conncetion terminate : " + PortName + "-" + ((stat == Define.JobStatus.Finished) ? "successed" : "failed"));
        }

        private void UrlAclErrorHandler(object sender, Remote.Network.UrlAclExceptionEventArgs args) {
            _logger.Warn("UrlAclError occured.");
            terminate(Define.JobStatus.Failed);
        }

        private void ProcessPortBoundErrorHandler(object sender, Remote.Network.PortBoundExceptionEventArgs args) {
            _logger.Warn("PortBoundError occured.");
            terminate(Define.JobStatus.Failed);
            // Port is compared with TargetPort values cast to int, so each enum value is the port
            // number it names; any other port only fails the job.
            switch (args.Port) {
                case (int)Define.TargetPort.Version:
                    Define.Boundport.bounderror80server = "port 80 Bound error";
                    break;
                case (int)Define.TargetPort.Information:
                    Define.Boundport.bounderror50000server = "port 50000 Bound error";
                    break;
                case (int)Define.TargetPort.ImageSend:
                    Define.Boundport.bounderror50001server = "port 50001 Bound error";
                    break;
                case (int)Define.TargetPort.ImageReceive:
                    Define.Boundport.bounderror50002server = "port 50002 Bound error";
                    break;
                case (int)Define.TargetPort.Message:
                    Define.Boundport.bounderror61616server = "port 61616 Bound error";
                    break;
                default:
                    break;
            }
        }

        private void stop_timer() {
            lock (_timer_lock) {
                if (_timeouter != null) {
                    _timeouter.Dispose();
                    _timeouter = null;
                }
            }
        }

        private void reset_timer() {
            lock (_timer_lock) {
                // stop_timer takes the same lock again. Monitor locks are re-entrant, so this does
                // not block, and disposing first keeps at most one pending timer.
                stop_timer();
                if (_time_out) {
                    var conf = new NccAppConfig();
                    // A period of -1 makes the timer fire once, ServerTimeout seconds after the
                    // latest reset. Its callback fails the job through terminate, which also
                    // disposes this timer.
                    _timeouter = new Timer((o) => {
                        terminate(Define.JobStatus.Failed);
                        _logger.Info("timeout: " + PortName);
                    }, null, conf.ServerTimeout * 1000, -1);
                }
            }
        }
        #endregion

        #region property change method

        private void OnPropertyChanged(string name) {
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public class PropName {
            public const string CLIENT_ADDRESS = "ClientAddress";
            public const string CONNECTION_COUNT = "ConnectionCount";
            public const string STATUS = "Status";
            public const string SPEED = "Speed";
        }
        #endregion
    }
}

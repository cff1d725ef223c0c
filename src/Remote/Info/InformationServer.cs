/*
 * Serves the information and measurement endpoints over an HttpServer on one port. GET requests
 * return local information, license or transport data as UTF-8 XML, answer delay probes with an
 * empty response, or send a requested number of random bytes for download timing. POST to the
 * upload path reads the whole body and replies with the measured upload rate as text. Unknown
 * paths get 404. Bind and URL ACL errors from the server are re-raised as this class's own events,
 * and Start and Stop pass straight through to the server.
 */
using Garnovo.IwbNetworkChecker;
using Garnovo.Remote.Http;
using Garnovo.Remote.Network;
using System;
using System.Diagnostics;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Garnovo.Remote.Info {
    public class InformationServer {
        #region static

        private static readonly Logger _logger = new Logger(typeof(InformationServer).Name);
        private static readonly Logger _traceLogger = new Logger(typeof(InformationServer).Name);

        #endregion
        #region constant

        /// <summary>
        /// A download request is capped at MAX_SIZE bytes (100000000); a size of 0 or above the cap
        /// falls back to DEFAULT_SIZE.
        /// </summary>
        const int PORT = 80;
        const int MAX_SIZE = 100000 * 1000;
        const int DEFAULT_SIZE = 100000;

        #endregion
        #region private member

        /// <summary>
        /// Internal so a subclass can add its own handlers to the same server events.
        /// </summary>
        internal HttpServer _server;
        private InformationGetter _getter;

        #endregion
        #region public event

        /// <summary>
        /// URLの権限制限エラーが起きたイベント
        /// </summary>
        public event EventHandler<UrlAclExceptionEventArgs> OnUrlAclError;

        /// <summary>
        /// ポートの使用制限エラーが起きたイベント
        /// </summary>
        public event EventHandler<PortBoundExceptionEventArgs> OnPortBoundError;

        #endregion
        #region constructor

        /// <summary>
        /// IwbInformationServerの操作を行うクラスのコンストラクタ
        /// </summary>
        public InformationServer(int port) {
            _traceLogger.Debug("[Trace] Enter InformationServer()");
            Initialize(port);
            _traceLogger.Debug("[Trace] Exit InformationServer()");
        }
        #endregion

        #region initialize

        /// <summary>
        /// 初期化
        /// </summary>
        private void Initialize(int port) {
            _traceLogger.Debug("[Trace] Enter Initialize()");
            _getter = new InformationGetter();
            // Port 80 uses the server's parameterless constructor; any other port is passed in
            // explicitly.
            if (port == PORT) {
                _server = new HttpServer();
            } else {
                _server = new HttpServer(port);
            }
            // These handlers are subscribed during base construction, before any subclass
            // constructor body runs, so they are added ahead of any subclass handlers.
            _server.OnGet += DoGet;
            _server.OnPost += DoPost;
            _server.OnPortBoundError += ProcessPortBoundError;
            _server.OnUrlAclError += ProcessUrlAclError;
            _traceLogger.Debug("[Trace] Exit Initialize()");
        }
        #endregion

        #region Get plain information Methods

        /// <summary>
        /// 自分の情報取得ゲッターを返す
        /// </summary>
        public InformationGetter Getter {
            get {
                _traceLogger.Debug("[Trace] Enter get_Getter");
                _traceLogger.Debug("[Trace] Exit get_Getter");
                return _getter;
            }
            set {
                _traceLogger.Debug("[Trace] Enter set_Getter");
                _getter = value;
                _traceLogger.Debug("[Trace] Exit set_Getter");
            }
        }
        #endregion

        #region Operation Methods

        /// <summary>
        /// server起動
        /// </summary>
        public void Start() {
            _traceLogger.Debug("[Trace] Enter Start()");
            _server.Start();
            _logger.Info("Start");
            _traceLogger.Debug("[Trace] Exit Start()");
        }

        /// <summary>
        /// server停止
        /// </summary>
        public void Stop() {
            _traceLogger.Debug("[Trace] Enter Stop()");
            _server.Stop();
            _logger.Info("Stop");
            _traceLogger.Debug("[Trace] Exit Stop()");
        }

        #endregion

        #region IwbServer event methods

        private void DoGet(object sender, HttpEventArgs e) {
            _traceLogger.Debug("[Trace] Enter DoGet()");

            var request = e.Request;
            var response = e.Response;
            XElement xInf = null;

            _logger.Info(
              "processing HTTP GET - URL : " + request.Url +
              ", RemoteEndPoint : " + request.RemoteEndPoint);
            // The information, license and transport paths must match exactly, while delay and
            // download only need a matching prefix.
            if (request.Url.AbsolutePath == Url.INFORMATION) {
                Information information = _getter.GetMyInfo();
                xInf = information.ToXml();
                RespondInfo(response, xInf);
            } else if (request.Url.AbsolutePath == Url.LICENSE) {
                License license = _getter.GetMyLicence();
                xInf = license.ToXml();
                RespondInfo(response, xInf);
            } else if (request.Url.AbsolutePath == Url.TRANSPORTS) {
                Transports transport = _getter.GetMyTransports();
                xInf = transport.ToXml();
                RespondInfo(response, xInf);
            } else if (request.Url.AbsolutePath.StartsWith(Url.DELAY)) {
                // The delay probe gets a response with no body and the default status.
                response.Close();
            } else if (request.Url.AbsolutePath.StartsWith(Url.DOWNLOAD)) {
                // A missing size, or digits beyond int range, leaves size at 0, which
                // RespondDownloadTest turns into the default size.
                Regex rgx = new Regex("\\?size=(\\d+)");
                Match m = rgx.Match(request.Url.ToString());
                int size = 0;
                if (m.Success) {
                    Int32.TryParse(m.Groups[1].ToString(), out size);
                }
                RespondDownloadTest(response, size);
            } else {
                response.StatusCode = 404;
                response.Close();
            }

            _traceLogger.Debug("[Trace] Exit DoGet()");
        }

        /// <summary>
        /// 自身の情報を返す
        /// </summary>
        private void RespondInfo(HttpListenerResponse response, XElement el) {
            _traceLogger.Debug("[Trace] Enter RespondInfo()");
            // The declaration is prepended by hand because XDocument.ToString omits it. The text
            // is then encoded as UTF-8 to match the content type.
            var doc = new XDocument(el);
            doc.Declaration = new XDeclaration("1.0", "utf-8", null);
            var data = doc.Declaration.ToString() + Environment.NewLine + doc.ToString();
            //XML文字列をバイトデータに変換
            byte[] buffer = Encoding.UTF8.GetBytes(data);

            //XML文字列のサイズ情報をレスポンスとして返す
            response.ContentType = "application/xml; charset=utf-8";
            // The length comes from the encoded byte count, not the string length, so non-ASCII
            // text is framed correctly.
            response.ContentLength64 = buffer.Length;
            var output = new System.IO.BufferedStream(response.OutputStream);

            output.Write(buffer, 0, buffer.Length);

            //Webサーバから返却
            output.Close();
            _traceLogger.Debug("[Trace] Exit RespondInfo()");
        }

        private void RespondDownloadTest(HttpListenerResponse response, int size) {
            _traceLogger.Debug("[Trace] Enter RespondDownloadTest()");
            // For ?size=5000 the client gets 5000 random bytes; for ?size=0 or ?size=200000000 it
            // gets 100000.
            if (size == 0 || size > MAX_SIZE) {
                size = DEFAULT_SIZE;
            }
            byte[] data = Util.GenerateRandomData(size);
            response.ContentType = "application/octet-stream";
            // The length is set before any body bytes are written, as HttpListenerResponse
            // requires for a fixed-length response.
            response.ContentLength64 = size;
            var output = new System.IO.BufferedStream(response.OutputStream);

            output.Write(data, 0, data.Length);
            output.Flush();
            output.Close();
            _traceLogger.Debug("[Trace] Exit RespondDownloadTest()");
        }

        private void DoPost(object sender, HttpEventArgs e) {
            _traceLogger.Debug("[Trace] Enter DoPost()");
            var request = e.Request;
            var response = e.Response;
            _logger.Info(
              "processing HTTP POST - URL : " + request.Url +
              ", RemoteEndPoint : " + request.RemoteEndPoint);
            if (request.Url.AbsolutePath == Url.UPLOAD) {
                var stream = new System.IO.BufferedStream(request.InputStream);

                byte[] buffer = new byte[1000];
                //  時間計測スタート
                Stopwatch sw = new Stopwatch();
                // Timing starts before the first read, so waiting for the body counts. For
                // example, 1000000 bytes over 0.5 s gives 1000000 × 8 / 0.5 = 16000000 bits per
                // second.
                sw.Start();
                int s;
                long readbyte = 0;
                // The body is drained in chunks of up to 1000 bytes, and only the byte count is
                // kept.
                while ((s = stream.Read(buffer, 0, buffer.Length)) > 0) {
                    readbyte += s;
                }
                //  時間計測ストップ
                sw.Stop();
                //  アップロード速度を計算
                double uploadSpeed = (readbyte * 8) / sw.Elapsed.TotalSeconds; // bit per sec

                _logger.Debug("uploadSpeed=" + uploadSpeed + "bps");

                //  String変換
                byte[] buffer2 = Encoding.UTF8.GetBytes(uploadSpeed.ToString());

                //  レスポンスを作る
                response.ContentType = "application/text";
                // The length is the byte count of the speed's text form.
                response.ContentLength64 = buffer2.Length;
                var output = new System.IO.BufferedStream(response.OutputStream);
                output.Write(buffer2, 0, buffer2.Length);

                //Webサーバから返却
                output.Close();
            } else {
                response.StatusCode = 404;
                response.Close();
            }
            _traceLogger.Debug("[Trace] Exit DoPost()");
        }
        #endregion

        #region error event handler methods

        /// <summary>
        /// Urlの使用制限エラーを通知するメソッド
        /// </summary>
        private void ProcessUrlAclError(object sender, UrlAclExceptionEventArgs e) {
            _traceLogger.Debug("[Trace] Enter ProcessUrlAclError()");
            // Re-raised with this instance as sender; nothing happens when there are no
            // subscribers.
            if (OnUrlAclError != null) {
                OnUrlAclError(this, e);
            }
            _traceLogger.Debug("[Trace] Exit ProcessUrlAclError()");
        }

        /// <summary>
        /// ポートの使用制限エラーを通知するメソッド
        /// </summary>
        private void ProcessPortBoundError(object sender, PortBoundExceptionEventArgs e) {
            _traceLogger.Debug("[Trace] Enter ProcessPortBoundError()");
            if (OnPortBoundError != null) {
                OnPortBoundError(this, e);
            }
            _traceLogger.Debug("[Trace] Exit ProcessPortBoundError()");
        }
        #endregion
    }
}

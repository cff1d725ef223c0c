/*
 * Wraps an HttpListener that accepts requests for any host name on one port and hands each GET or
 * POST to the subscribed handlers, answering other methods with 404. Start registers the prefix
 * and arms the first asynchronous accept. ReadContext then arms a new accept before handling each
 * request, so the server keeps taking requests while the listener runs. Startup failures are
 * reported through the URL ACL or port-bound events instead of being thrown, and Stop shuts the
 * listener down and logs any exception.
 */
using System;
using System.Net;
using Garnovo.IwbNetworkChecker;
using Garnovo.Remote.Network;

namespace Garnovo.Remote.Http
{
    /// <summary>
    /// HTTP Server
    /// </summary>
    internal class HttpServer
    {
        #region local value
        /// <summary>
        /// logger
        /// </summary>
        private static readonly Logger _logger = new Logger(typeof(HttpServer).Name);

        /// <summary>
        /// trace logger
        /// </summary>
        private static readonly Logger _traceLogger = new Logger(typeof(HttpServer).Name);

        /// <summary>
        ///  default port number
        /// </summary>
        private const int PORT = 80;

        /// <summary>
        ///  listen port
        /// </summary>
        private int _port;

        /// <summary>
        ///  HttpListener
        /// </summary>
        private HttpListener _listener;
        #endregion

        #region Event
        #region private event 

        /// <summary>
        ///  URLACLエラーEventHandlerデリゲート
        /// </summary>
        private EventHandler<UrlAclExceptionEventArgs> _urlAclError;

        /// <summary>
        ///  ポートバインドエラーEventHandlerデリゲート
        /// </summary>
        private EventHandler<PortBoundExceptionEventArgs> _portBoundError;

        /// <summary>
        /// HTTPGetEventHandlerデリゲート
        /// </summary>
        private EventHandler<HttpEventArgs> _getEvent;

        /// <summary>
        /// HTTPPostEventHandlerデリゲート
        /// </summary>
        private EventHandler<HttpEventArgs> _postEvent;

        /// <summary>
        /// This lock object is static and shared by every HttpServer instance, so request handling
        /// is serialized across all servers in the process, not only within one.
        /// </summary>
        private static object _thisObject = new object();

        #endregion

        #region public event
        /// <summary>
        ///  URLACLエラーEvent
        /// </summary>
        public event EventHandler<UrlAclExceptionEventArgs> OnUrlAclError
        {
            // The explicit accessors store subscribers in the private delegates, which the class
            // invokes directly after a null check.
            add { _urlAclError += value; }
            remove { _urlAclError -= value; }
        }

        /// <summary>
        ///  ポートバインドエラーEvent
        /// </summary>
        public event EventHandler<PortBoundExceptionEventArgs> OnPortBoundError
        {
            add { _portBoundError += value; }
            remove { _portBoundError -= value; }
        }

        /// <summary>
        ///  HTTP GetEvent
        /// </summary>
        public event EventHandler<HttpEventArgs> OnGet
        {
            add { _getEvent += value; }
            remove { _getEvent -= value; }
        }

        /// <summary>
        /// HTTPPostEvent
        /// </summary>
        public event EventHandler<HttpEventArgs> OnPost
        {
            add { _postEvent += value; }
            remove { _postEvent -= value; }
        }
        #endregion

        #endregion

        #region method
        /// <summary>
        /// constructor
        /// </summary>
        public HttpServer()
        {
            _traceLogger.Debug("[Trace] Enter HttpServer()");
            _port = PORT;
            _listener = new HttpListener();
            _traceLogger.Debug("[Trace] Exit HttpServer()");
        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="port"></param>
        public HttpServer(int port)
        {
            _traceLogger.Debug("[Trace] Enter HttpServer()");
            // Ports 0 to 65535 are kept; anything else falls back to port 80, so 70000 and -1 both
            // give 80.
            if ((port >= 0) && (port <= 65535))
            {
                _port = port;
            }
            else
            {
                _port = PORT;
            }

            _listener = new HttpListener();
            _traceLogger.Debug("[Trace] Exit HttpServer()");
        }


        /// <summary>
        /// Starts the Http Server
        /// </summary>
        public void Start()
        {
            _traceLogger.Debug("[Trace] Enter Start()");
            string url = "http://*/";
            if (_port != PORT)
            {
                url = "http://*:" + _port + "/";
            }
            try
            {
                _logger.Info("Starting HttpServer - URL: " + url);
                _listener.Start();
                _listener.Prefixes.Add(url);

                // Passing the listener as the async state lets ReadContext get it back from the
                // async result without reading the field.
                _listener.BeginGetContext(ReadContext, _listener);
            }
            catch (HttpListenerException err)
            {
                // Error code 5 goes to the URL ACL subscribers together with the URL that failed,
                // and any other listener error goes to the port-bound subscribers together with
                // the port. With no subscriber the failure is swallowed, while exceptions of other
                // types propagate to the caller.
                if (err.ErrorCode == 5)
                {
                    if (_urlAclError != null)
                    {
                        _urlAclError(this, new UrlAclExceptionEventArgs(url));
                    }
                }
                else
                {
                    if (_portBoundError != null)
                    {
                        _portBoundError(this, new PortBoundExceptionEventArgs(_port));
                    }
                }
            }
            _traceLogger.Debug("[Trace] Exit Start()");
        }

        /// <summary>
        /// Stops the Http Server
        /// </summary>
        public void Stop()
        {
            _traceLogger.Debug("[Trace] Enter Stop()");
            _logger.Info("Stopping HttpServer");
            if (_listener != null)
            {
                // Stop and Close sit in separate try blocks so that Close still runs when Stop
                // throws; failures are only logged.
                try
                {
                    _listener.Stop();
                }
                catch (Exception e)
                {
                    // 例外ログ出力
                    _logger.Info(e.Message);
                }

                try
                {
                    _listener.Close();
                }
                catch (Exception e)
                {
                    // 例外ログ出力
                    _logger.Info(e.Message);
                }
            }
            _traceLogger.Debug("[Trace] Exit Stop()");
        }
        #endregion

        #region private method
        /// <summary>
        /// HTTPリクエスト処理
        /// </summary>
        /// <param name="ar">EventContext</param>
        private void ReadContext(IAsyncResult ar)
        {
            _traceLogger.Debug("[Trace] Enter ReadContext()");
            HttpListenerResponse response = null;
            HttpListenerContext ctx = null;

            // Handling runs under the lock, so the callback for the next request waits here until
            // the current handler returns.
            lock (_thisObject)
            {
                try
                {
                    var listener = ar.AsyncState as HttpListener;
                    ctx = listener.EndGetContext(ar);
                    // The next accept is armed before dispatch, so a slow or failing handler does
                    // not stop the server from taking further requests.
                    listener.BeginGetContext(ReadContext, listener);

                    HttpListenerRequest request = ctx.Request;
                    response = ctx.Response;
                    // GET and POST responses are passed to the subscribers and are not closed
                    // here, so the handler must write and close them. A method with no subscriber,
                    // or any other verb, gets 404.
                    if ((request.HttpMethod == "GET") && (_getEvent != null))
                    {
                        _getEvent(this, new HttpEventArgs(request, response));
                    }
                    else if ((request.HttpMethod == "POST") && (_postEvent != null))
                    {
                        _postEvent(this, new HttpEventArgs(request, response));
                    }
                    else
                    {
                        response.StatusCode = 404;
                        response.Close();
                    }
                }
                catch (HttpListenerException)
                {
                    // EndGetContext failed while the server still runs: wait for the next request
                    var listener = ar.AsyncState as HttpListener;
                    // The accept is re-armed only when EndGetContext itself failed and ctx is
                    // still null. If ctx was set, a new accept was already armed above, and arming
                    // again would add a second pending accept.
                    if (ctx == null && listener.IsListening)
                    {
                        listener.BeginGetContext(ReadContext, listener);
                    }
                }
                catch (Exception ex)
                {
                    // 上記以外で例外が発生した場合500を返すようにする
                    _logger.Error(ex);
                    // A 500 is sent only when the failure came after the response was obtained;
                    // earlier failures are only logged.
                    if (response != null)
                    {
                        response.StatusCode = 500;
                        response.Close();
                    }
                }
                _traceLogger.Debug("[Trace] Exit ReadContext()");
            }
        }
        #endregion
    }
}

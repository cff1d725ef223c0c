/*
 * Carries one HttpListener request together with its response to the GET and POST subscribers, so
 * a handler reads the request and writes the reply through the same object. Construction is traced
 * to the debug log on entry and exit.
 */
using System;
using System.Net;
using Garnovo.IwbNetworkChecker;

namespace Garnovo.Remote.Http
{
    /// <summary>
    /// HttpRequest・HttpResponse保持クラス
    /// </summary>
    internal class HttpEventArgs : EventArgs
    {
        private static readonly Logger _traceLogger = new Logger(typeof(HttpEventArgs).Name);

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="request">HttpRequest</param>
        /// <param name="response">HttpResponse</param>
        public HttpEventArgs(HttpListenerRequest request, HttpListenerResponse response)
        {
            _traceLogger.Debug("[Trace] Enter HttpEventArgs()");
            // Both objects are stored as given, with no null check, and the properties stay
            // settable afterwards.
            Request = request;
            Response = response;
            _traceLogger.Debug("[Trace] Exit HttpEventArgs()");
        }

        /// <summary>
        /// HttpRequest
        /// </summary>
        public HttpListenerRequest Request { get; set; }

        /// <summary>
        /// HttpResponse
        /// </summary>
        public HttpListenerResponse Response { get; set; }
    }
}

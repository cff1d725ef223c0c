/*
 * Event data that carries a URL string, set once in the constructor and read-only afterwards
 * through the private setter.
 */
using System;
using Garnovo.IwbNetworkChecker;

namespace Garnovo.Remote.Network {
    public class UrlAclExceptionEventArgs: EventArgs {              
        private static readonly Logger _traceLogger = new Logger(typeof(ConnectionCheckServer).Name);
        /// <summary>
        /// Holds the URL exactly as passed, including null.
        /// </summary>
        public string Url { get; private set; }

        public UrlAclExceptionEventArgs(string url) {
            _traceLogger.Debug("[Trace] Enter UrlAclExceptionEventArgs()");
            Url = url;
            _traceLogger.Debug("[Trace] Exit UrlAclExceptionEventArgs()");
        }
    }
}

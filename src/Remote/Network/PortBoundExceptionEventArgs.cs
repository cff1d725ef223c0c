/*
 * Event data that carries the port a ConnectionCheckServer listener could not start on; the
 * private setter fixes the port at construction.
 */
using System;
using Garnovo.IwbNetworkChecker;

namespace Garnovo.Remote.Network {
    public class PortBoundExceptionEventArgs: EventArgs {
        private static readonly Logger _traceLogger = new Logger(typeof(PortBoundExceptionEventArgs).Name);
        public int Port { get; private set; }

        public PortBoundExceptionEventArgs(int port) {
            _traceLogger.Debug("[Trace] Enter ExceptionEventArgs()");
            Port = port;
            _traceLogger.Debug("[Trace] Exit ExceptionEventArgs()");
        }
    }
}

/*
 * Tears down a TcpClient: null is ignored, then the socket is shut down in both directions, the
 * socket is closed and the client is closed.
 */
using System.Net.Sockets;
using Garnovo.IwbNetworkChecker;

namespace Garnovo.Remote.Network {
    internal class NetworkUtil {
        private static readonly Logger _traceLogger = new Logger(typeof(NetworkUtil).Name);

        public static void ReleaseConnection(TcpClient client) {
            _traceLogger.Debug("[Trace] Enter ReleaseConnection()");
            if (client == null) {
                _traceLogger.Debug("[Trace] Exit ReleaseConnection()");
                return;
            }

            // shutdown and close the connection explicitly
            try {
                // Each step has its own empty catch, so a failure such as an already closed socket
                // never skips the later steps.
                client.Client.Shutdown(SocketShutdown.Both);
            } catch { }
            try {
                client.Client.Close();
            } catch { }
            try {
                client.Close();
            } catch { }

            _traceLogger.Debug("[Trace] Exit ReleaseConnection()");
        }
    }
}

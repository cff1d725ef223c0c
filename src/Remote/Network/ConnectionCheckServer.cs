/*
 * A TCP reachability server: Start reads the configured transports from an InformationGetter,
 * opens a listener on every interface for each TCP port and arms an asynchronous accept. Each
 * accepted client is logged and closed at once, and the accept is re-armed, so a peer only learns
 * that a connection could be made. Ports that fail to open are reported through OnPortBoundError,
 * and Stop closes every listener that did start.
 */
using System;
using System.Net;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using Garnovo.Remote.Info;
using Garnovo.IwbNetworkChecker;

namespace Garnovo.Remote.Network {
    public class ConnectionCheckServer {
        private static readonly Logger _logger = new Logger(typeof(ConnectionCheckServer).Name);
        private static readonly Logger _traceLogger = new Logger(typeof(ConnectionCheckServer).Name);
        private InformationGetter _getter;
        /// <summary>
        /// Only listeners that started successfully are kept here, so Stop touches nothing that
        /// failed.
        /// </summary>
        private List<TcpListener> _listeners = new List<TcpListener>();

        public event EventHandler<PortBoundExceptionEventArgs> OnPortBoundError;

        public ConnectionCheckServer() {
            _traceLogger.Debug("[Trace] Enter ConnectionCheckServer()");
            _getter = new InformationGetter();
            _traceLogger.Debug("[Trace] Exit ConnectionCheckServer()");
        }

        /// <summary>
        /// Builds a getter whose map holds a single TCP transport on the given port under the
        /// "transports" key.
        /// </summary>
        public ConnectionCheckServer(int port) {
            _traceLogger.Debug("[Trace] Enter ConnectionCheckServer()");
            Hashtable map = new Hashtable();
            List<Transport> transports = new List<Transport>();
            transports.Add(new Transport(Protocol.Tcp, port));
            map["transports"] = transports;
            _getter = new InformationGetter(map);
            _traceLogger.Debug("[Trace] Exit ConnectionCheckServer()");
        }

        /// <summary>
        /// Replacing the getter only affects listeners opened by a later Start.
        /// </summary>
        public InformationGetter Getter {
            get {
                _traceLogger.Debug("[Trace] Enter get_Getter");
                _traceLogger.Debug("[Trace] Exit get_Getter");
                return _getter;
            }
            set {
                _traceLogger.Debug("[Trace] Enter set_Getter");
                _traceLogger.Debug("[Trace] Exit set_Getter");
                _getter = value;
            }
        }

        public void Start() {
            _traceLogger.Debug("[Trace] Enter Start()");
            _logger.Info("Starting ConnectionCheckServer");
            
            // Open Tcp ports and accept any connection
            Transports tbl = _getter.GetMyTransports();
            List<Transport> transports = tbl.GetTransports();
            foreach (Transport transport in transports) {
                // HTTP transports are skipped; only TCP entries open a listener, so any other
                // protocol is ignored as well.
                if (transport.Protocol == Protocol.Http) {
                    continue;
                }
                if (transport.Protocol == Protocol.Tcp) {
                    var tcpListener = new TcpListener(IPAddress.Any, transport.Port);
                    // A failure in Start or BeginAcceptTcpClient, such as the port already being
                    // in use, raises OnPortBoundError with that port instead of throwing.
                    try {
                        tcpListener.Start();
                        tcpListener.BeginAcceptTcpClient(ProcessTcpConnection, tcpListener);
                        _listeners.Add(tcpListener);
                        _logger.Info("ConnectionCheckServer listening port - Transport : " + transport);
                    } catch {
                        if (OnPortBoundError != null) {
                            OnPortBoundError(this, new PortBoundExceptionEventArgs(transport.Port));
                        }
                    }
                }
            }
            _traceLogger.Debug("[Trace] Exit Start()");
        }

        /// <summary>
        /// Accept callback, run once per accepted connection with the listener passed as state.
        /// </summary>
        private void ProcessTcpConnection(IAsyncResult ar) {
            _traceLogger.Debug("[Trace] Enter ProcessTcpConnection()");
            // ObjectDisposedException, from a listener stopped mid-accept, is swallowed and ends this
            // listener's accept loop; any other exception is swallowed and the accept is re-armed.
            try {
                TcpListener tcpListener = ar.AsyncState as TcpListener;
                // After Stop the listener's socket is unbound or gone, so the callback returns
                // without calling EndAcceptTcpClient or re-arming.
                if (tcpListener.Server == null || !tcpListener.Server.IsBound) {
                    _traceLogger.Debug("[Trace] Exit ProcessTcpConnection()");
                    return;
                }

                // Retrieve the client from the callback
                var client = tcpListener.EndAcceptTcpClient(ar);
                _logger.Info("TCP Connected - RemoteEndPoint : " + client.Client.RemoteEndPoint);

                // The connection is closed right after logging; no data is exchanged.
                NetworkUtil.ReleaseConnection(client);

                // Once the client has been accepted, listen for another client
                tcpListener.BeginAcceptTcpClient(ProcessTcpConnection, tcpListener);
            } catch (ObjectDisposedException) {
                // do nothing
            } catch {
                // A failed accept, such as a peer that reset its connection, leaves the listener
                // running: listen for the next client.
                TcpListener tcpListener = ar.AsyncState as TcpListener;
                if (tcpListener.Server != null && tcpListener.Server.IsBound) {
                    tcpListener.BeginAcceptTcpClient(ProcessTcpConnection, tcpListener);
                }
            }
            _traceLogger.Debug("[Trace] Exit ProcessTcpConnection()");
        }

        /// <summary>
        /// Stops every started listener, which lets pending accept callbacks return early, and then
        /// clears the list.
        /// </summary>
        public void Stop() {
            _traceLogger.Debug("[Trace] Enter Stop()");
            _logger.Info("Stopping ConnectionCheckServer");
            foreach (TcpListener listener in _listeners) {
                listener.Stop();
            }
            _listeners.Clear();
            _traceLogger.Debug("[Trace] Exit Stop()");
        }
    }
}

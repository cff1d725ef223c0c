/*
 * Runs the information server and the connection check server on free loopback ports and tests
 * them through their client classes and raw sockets. RemoteTests starts one InformationServer in
 * its constructor and stops it in Dispose, and xUnit creates a fresh instance for each test
 * method, so every test gets its own server and port.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Garnovo.Remote.Info;
using Garnovo.Remote.Network;
using Xunit;

namespace IwbNetworkChecker.Tests
{
    public class RemoteTests : IDisposable
    {
        private readonly int _port = FreePort();
        private readonly InformationServer _server;

        public RemoteTests()
        {
            _server = new InformationServer(_port);
            _server.Start();
        }

        public void Dispose()
        {
            _server.Stop();
        }

        /// <summary>
        /// Lets the OS pick a loopback port by binding to 0, reads it back and releases it, so the
        /// caller gets a port that was free a moment ago. The tests also use it to get a port with
        /// nothing listening.
        /// </summary>
        internal static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void ServerAnswersInformationTransportsAndLicense()
        {
            var getter = new InformationGetter();

            Information info = getter.GetInfo("127.0.0.1", _port);
            Assert.Equal("IwbNetworkChecker", info.Name);
            Assert.Equal("NetworkChecker", info.Type);
            Assert.Equal("Network check between two PCs", info.Description);
            Assert.Equal("1.0.0", info.Version);

            // Order matters here, since Assert.Equal compares the two sequences item by item.
            var transports = getter.GetTransports("127.0.0.1", _port).GetTransports().Select(t => t.ToString());
            Assert.Equal(new[] { "HTTP 80", "TCP 61616", "TCP 50000", "TCP 50001", "TCP 50002" }, transports);

            Assert.Equal("", getter.GetLicense("127.0.0.1", _port).LicenseCode);
        }

        [Fact]
        public void ClientGivesNullForBadHostOrNoServer()
        {
            var getter = new InformationGetter();

            // Null is expected, not an exception, for the name "localhost" on the live port, for
            // the host "no-host", and for a closed port.
            Assert.Null(getter.GetInfo("localhost", _port));
            Assert.Null(getter.GetLicense("no-host", _port));
            int closed = FreePort();
            Assert.Null(getter.GetInfo("127.0.0.1", closed));
            Assert.Null(getter.GetTransports("127.0.0.1", closed));
        }

        [Fact]
        public void UnknownPathAnswers404()
        {
            var request = WebRequest.Create("http://127.0.0.1:" + _port + "/iwb/info/unknown");
            // No proxy, so the request goes straight to the loopback server.
            request.Proxy = null;
            // A 404 makes GetResponse throw a WebException, and the status is read from the
            // response it carries.
            var error = Assert.Throws<WebException>(() => request.GetResponse());

            Assert.Equal(HttpStatusCode.NotFound, ((HttpWebResponse)error.Response).StatusCode);
        }

        [Fact]
        public void CheckerMeasuresDelayAndSpeedsOrGivesNaN()
        {
            var checker = new NetworkChecker();

            // Delay may be 0 on loopback but must be finite, and both speeds must be positive and
            // finite. Against a closed port, all three measures give NaN instead.
            double delay = checker.MeasureDelay("127.0.0.1", _port);
            Assert.True(delay >= 0 && !double.IsInfinity(delay));
            double down = checker.MeasureDownloadSpeed("127.0.0.1", _port, 100000);
            Assert.True(down > 0 && !double.IsInfinity(down));
            double up = checker.MeasureUploadSpeed("127.0.0.1", _port, 100000);
            Assert.True(up > 0 && !double.IsInfinity(up));

            int closed = FreePort();
            Assert.True(double.IsNaN(checker.MeasureDelay("127.0.0.1", closed)));
            Assert.True(double.IsNaN(checker.MeasureDownloadSpeed("127.0.0.1", closed, 100000)));
            Assert.True(double.IsNaN(checker.MeasureUploadSpeed("127.0.0.1", closed, 100000)));
        }
    }

    public class ConnectionCheckServerTests
    {
        [Fact]
        public void AcceptsConnectionsUntilStopped()
        {
            int port = RemoteTests.FreePort();
            var server = new ConnectionCheckServer(port);
            server.Start();

            for (int i = 0; i < 5; i++)
            {
                // Linger enabled with a zero timeout makes Dispose reset the connection instead of
                // closing it normally; this is repeated five times before the real check.
                using (var reset = new TcpClient { LingerState = new LingerOption(true, 0) })
                {
                    reset.Connect(IPAddress.Loopback, port);
                }
            }
            // A read of 0 bytes means the server closed the connection, and the 5000 ms timeout
            // turns a hang into a failure.
            using (var client = new TcpClient { ReceiveTimeout = 5000 })
            {
                client.Connect(IPAddress.Loopback, port);
                // The server accepts and closes each connection, also after a peer that reset.
                Assert.Equal(0, client.GetStream().Read(new byte[1], 0, 1));
            }

            server.Stop();
            // After Stop nothing listens on the port, so the connection is refused with a
            // SocketException.
            Assert.Throws<SocketException>(() => new TcpClient().Connect(IPAddress.Loopback, port));
        }

        [Fact]
        public void PortInUseRaisesPortBoundError()
        {
            int port = RemoteTests.FreePort();
            var first = new ConnectionCheckServer(port);
            first.Start();
            try
            {
                var second = new ConnectionCheckServer(port);
                int bound = 0;
                // bound is read right after Start, so the test requires the bind error to be
                // raised before Start returns.
                second.OnPortBoundError += (s, e) => bound = e.Port;
                second.Start();

                Assert.Equal(port, bound);
            }
            finally
            {
                // The first server is stopped even if the assertion fails, which frees the port.
                first.Stop();
            }
        }
    }
}

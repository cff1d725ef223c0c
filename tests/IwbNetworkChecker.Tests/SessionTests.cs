/*
 * Checks that a server job and a client job on the loopback address agree on connection results
 * and measured speed, and covers a client with no server and a client with no address. The
 * assembly attribute makes these tests run one at a time.
 */
using System.Net;
using System.Threading;
using Garnovo.IwbNetworkChecker;
using Garnovo.IwbNetworkChecker.Define;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IwbNetworkChecker.Tests
{
    public class SessionTests
    {
        [Fact]
        public void ClientMeasuresAllPortsOfServerJob()
        {
            var server = new ServerJob(true);
            JobStatus? finished = null;
            var done = new ManualResetEvent(false);
            // The handler records the final status and sets the event, so the test can wait for
            // the server to end without polling.
            server.TaskFinished += (s, e) => { finished = e.Status; done.Set(); };
            server.Execute();

            var client = new ClientJob { Address = IPAddress.Loopback };
            // The checks on the client's results come straight after this call, so the test relies
            // on Execute returning only once measurement is done.
            client.Execute();

            Assert.Equal(new[] { true, true, true, true, true }, client.GetConnectStat());
            Assert.True(client.Speed > 0);
            // Waits at most 30 seconds; on timeout the assertion fails before the status is
            // checked.
            Assert.True(done.WaitOne(30000));
            Assert.Equal(JobStatus.Finished, finished);
            Assert.True(server.IsSuccessedAll());
            Assert.Equal(IPAddress.Loopback, server.Address);
            // The cast drops any fraction of the client's speed before comparing.
            Assert.Equal((uint)client.Speed, server.GetSpeed());
        }

        [Fact]
        public void ClientWithoutServerEndsWithPortsFalse()
        {
            var client = new ClientJob { Address = IPAddress.Loopback };
            client.Execute();

            // new bool[5] is five false entries, so no port connected.
            Assert.Equal(new bool[5], client.GetConnectStat());
            Assert.False(client.IsSuccessedAll());
        }

        [Fact]
        public void ClientWithoutAddressFinishesAsFailed()
        {
            // Address is left unset here.
            var client = new ClientJob();
            JobStatus? finished = null;
            client.TaskFinished += (s, e) => finished = e.Status;
            client.Execute();

            Assert.Equal(JobStatus.Failed, client.Status);
            Assert.Equal(JobStatus.Failed, finished);
        }
    }
}

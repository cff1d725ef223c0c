/*
 * Checks that a configuration saved to a file loads back with the same values, and that transport
 * XML reads and writes protocols as expected. Also checks that a Logger line passes through a
 * trace listener into its log file.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Garnovo.IwbNetworkChecker;
using Garnovo.Remote.Info;
using Xunit;

namespace IwbNetworkChecker.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SavedConfigurationLoadsBack()
        {
            string path = Path.GetTempFileName();
            var config = new NccAppConfig { ServerTimeout = 12, IsDebug = false };
            // Only MessageTarget is changed, so InformationTarget keeps its default, which is
            // expected to load back as 50000.
            config.MessageTarget.Number = 61617;

            NccAppConfigHelper.SaveConfiguration(path, config);
            NccAppConfig loaded = NccAppConfigHelper.LoadConfiguration(path);
            // The file is deleted before the assertions, so a failing check leaves no temp file
            // behind.
            File.Delete(path);

            Assert.Equal(12u, loaded.ServerTimeout);
            Assert.False(loaded.IsDebug);
            Assert.Equal(61617, loaded.MessageTarget.Number);
            Assert.Equal(50000, loaded.InformationTarget.Number);
        }

        [Fact]
        public void TransportsXmlReadsUnknownProtocolAsUndefinedAndRoundTrips()
        {
            XNamespace ns = "http://www.vendor.example/xmlns/iwb/info";
            var doc = new XDocument(new XElement(ns + "transports",
                new XElement(ns + "transport", new XAttribute("protocol", "sctp"), new XAttribute("port", "7")),
                new XElement(ns + "transport", new XAttribute("protocol", "http"), new XAttribute("port", "80"))));

            var transports = new Transports(doc);
            // The unknown protocol "sctp" reads as Undefined, while "http" maps to Http.
            Assert.Equal(new[] { "Undefined", "Http" }, transports.GetTransports().Select(t => t.Protocol.ToString()));
            XElement xml = transports.ToXml();
            // Undefined is written back as an empty protocol attribute.
            Assert.Equal("", xml.Elements().First().Attribute("protocol").Value);

            var again = new Transports(new XDocument(xml)).GetTransports();
            // Each transport's text is protocol, a space and port, so the empty protocol gives "
            // 7".
            Assert.Equal(new[] { " 7", "HTTP 80" }, again.Select(t => t.ToString()));
        }

        [Fact]
        public void LoggerLinesReachTheLogFile()
        {
            string path = Path.GetTempFileName();
            var listener = new ThreadSafeTextWriterTraceListner(path);
            // The file is read back as UTF-8 below, so the Japanese text must be written in the
            // same encoding.
            listener.Attributes["Encoding"] = "UTF-8";
            System.Diagnostics.Trace.Listeners.Add(listener);
            new Logger("LogTest").Info("測定 start");
            System.Diagnostics.Trace.Listeners.Remove(listener);
            // The listener is removed and closed before the file is read back.
            listener.Close();

            string log = File.ReadAllText(path, System.Text.Encoding.UTF8);
            File.Delete(path);
            // The expected line form is "[INFO] name - message".
            Assert.Contains("[INFO] LogTest - 測定 start", log);
        }
    }
}

/*
 * Checks the report's detail text and the Utils helpers that turn verdicts and speeds into text.
 */
using System.Linq;
using Garnovo.IwbNetworkChecker;
using Garnovo.IwbNetworkChecker.Define;
using Xunit;

namespace IwbNetworkChecker.Tests
{
    public class ReportTests
    {
        [Fact]
        public void DetailListsDownloadsAndUploadsUnderTheirHeadings()
        {
            var report = new Report();
            report.DownloadRequested("Version", 250000, 2500000);
            report.UploadRequested("ImageSend", 1500, 999);

            string detail = report.GetDetail();

            Assert.StartsWith("===== 詳細 ", detail);
            Assert.Contains("*** ダウンロード ***", detail);
            // 250000 bytes print as 250k and 2500000 bps as 2.5M. The 1500-byte upload prints as a
            // whole 2k, while 999 bps stays unscaled with one decimal.
            Assert.Contains("Version : 250k byte : 2.5M bps", detail);
            Assert.Contains("*** アップロード ***", detail);
            Assert.Contains("ImageSend : 2k byte : 999.0 bps", detail);
        }

        [Fact]
        public void EachVerdictHasItsOwnText()
        {
            var texts = new[] { ResultStatus.Fine, ResultStatus.Good, ResultStatus.Soso, ResultStatus.Bad }
                .Select(Utils.GetResultMessage).ToArray();

            Assert.All(texts, text => Assert.False(string.IsNullOrEmpty(text)));
            // Four distinct, non-empty texts, one per verdict.
            Assert.Equal(4, texts.Distinct().Count());
        }

        [Fact]
        public void SpeedIsWrittenWithItsUnit()
        {
            Assert.Equal("2.5M", Utils.ConvertUnitToString(2500000.0));
            Assert.Equal("1.5k", Utils.ConvertUnitToString(1500.0));
            // Exactly 1000 stays unscaled, passing false drops the unit letter, and NaN prints as
            // 0.0.
            Assert.Equal("1000.0", Utils.ConvertUnitToString(1000.0));
            Assert.Equal("2.5", Utils.ConvertUnitToString(2500000.0, false));
            Assert.Equal("0.0", Utils.ConvertUnitToString(double.NaN));
        }
    }
}

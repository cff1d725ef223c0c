/*
 * Checks that the license library refuses codes it cannot accept and a null product, without
 * storing a license.
 */
using Garnovo.License.GarnovoLicenseLib;
using Xunit;

namespace IwbNetworkChecker.Tests
{
    public class LicenseTests
    {
        [Theory]
        [InlineData("0123456789ABCDEF")]
        [InlineData("0000000000000000000G")]
        [InlineData("00000000000000000001")]
        public void MalformedCodeIsRefused(string code)
        {
            // Each code must fail all three steps: the checksum, decoding (which must give null)
            // and activation.
            Assert.False(GarnovoLicenseUtil.CheckSum(code));
            Assert.Null(GarnovoLicenseUtil.Decode(code));
            Assert.False(GarnovoLicenseManager.Activate("1001", code));
        }

        [Fact]
        public void NullProductIsRefusedAndNoLicenseIsInstalled()
        {
            Assert.False(GarnovoLicenseManager.Activate(null, "00000000000000000001"));
            Assert.Null(GarnovoLicenseManager.GetRemoteLicenseCode());
        }
    }
}

/*
 * Holds relative URL paths for information and test endpoints, plus a Protocol enum where
 * Undefined is -1 and the others count from zero.
 */
namespace Garnovo.Remote.Info
{
    internal static class Url
    {
        public const string INFORMATION = "/iwb/info/information";
        public const string LICENSE = "/iwb/info/license";
        public const string TRANSPORTS = "/iwb/info/transports";
        public const string DELAY = "/iwb/test/delay";
        public const string DOWNLOAD = "/iwb/test/download";
        public const string UPLOAD = "/iwb/test/upload";
    }

    public enum Protocol
    {
        Undefined = -1,
        Tcp = 0,
        Udp = 1,
        Http = 2
    }
}

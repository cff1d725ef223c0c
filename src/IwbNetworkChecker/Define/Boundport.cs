/*
 * Holds one public static text per server port for that port's bind error; each stays null until
 * other code assigns it.
 */
namespace Garnovo.IwbNetworkChecker.Define
{
    /// <summary>
    /// サーバ側ポートのバインドエラー内容（レポートに出力）
    /// </summary>
    public static class Boundport
    {
        public static string bounderror80server;
        public static string bounderror50000server;
        public static string bounderror50001server;
        public static string bounderror50002server;
        public static string bounderror61616server;
    }
}

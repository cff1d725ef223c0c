namespace Garnovo.IwbNetworkChecker.Define
{
    /// <summary>
    /// 意味を持つダウンロードサイズ
    /// </summary>
    public static class SizeCode
    {
        // このサイズの要求でサーバはそのポートを終了する
        public const uint TERMINATION_CODE = 99;
        // このサイズの要求でサーバは &speed= の値を受け取る
        public const uint INDICATE_SPEED_CODE = 98;
    }
}

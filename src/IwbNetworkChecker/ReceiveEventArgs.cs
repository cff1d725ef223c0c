using System;

namespace Garnovo.IwbNetworkChecker
{
    /// <summary>
    /// Telegram受信イベント
    /// </summary>
    internal class ReceiveEventArgs : EventArgs
    {
        /// <summary>
        /// 受信したカウンタ値
        /// </summary>
        public uint DoneCount { get; set; }

        /// <summary>
        /// 受信したカウンタ値をセットする
        /// </summary>
        public ReceiveEventArgs(uint count)
        {
            this.DoneCount = count;
        }
    }
}

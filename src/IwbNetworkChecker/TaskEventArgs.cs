/*
 * Event argument that carries the JobStatus a finished job ended with, as set by the constructor.
 */
using System;

namespace Garnovo.IwbNetworkChecker
{
    using Define;

    /// <summary>
    /// タスク終了時イベント引数
    /// </summary>
    internal class TaskEventArgs : EventArgs
    {
        // ジョブ終了時ステータス
        public JobStatus Status { get; set; }

        public TaskEventArgs(JobStatus stat)
        {
            Status = stat;
        }
    }
}

/*
 * Keeps, for one network-check job, a per-port record of whether the connection succeeded, and
 * reports progress as the number of ports recorded so far. Results come in through
 * set_progress_stat, and a finished run is announced through RaiseTaskFinishEvent. Execute and
 * Terminate are left to subclasses. Listeners learn of Progress and Address changes through
 * PropertyChanged. The result dictionary is locked on every read and write, so recording and
 * reading may happen on different threads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;

namespace Garnovo.IwbNetworkChecker
{
    using Define;

    /// <summary>
    /// ジョブの基底クラス： 対象ポートごとの接続結果と進捗を管理する
    /// </summary>
    internal abstract class BaseJob : INotifyPropertyChanged
    {
        // 進捗の最大値（対象ポート数）
        public const uint PROGRESS_MAX_COUNT = 5;

        // 対象ポート（TargetPort の順）
        private static readonly TargetPort[] _PORTS = (TargetPort[])Enum.GetValues(typeof(TargetPort));

        // ポートごとの接続結果
        private readonly Dictionary<TargetPort, bool> _progress_stat = new Dictionary<TargetPort, bool>();

        private IPAddress _address;

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler<TaskEventArgs> TaskFinished;

        protected BaseJob(Role role)
        {
            Role = role;
        }

        /// <summary>
        /// Fixed by the constructor; nothing else in this class sets it.
        /// </summary>
        public Role Role { get; private set; }

        public JobStatus Status { get; set; }

        public IPAddress Address
        {
            get { return _address; }
            set
            {
                _address = value;
                NotifyPropertyChanged("Address");
            }
        }

        /// <summary>
        /// 接続結果を記録済みのポート数
        /// </summary>
        public uint Progress
        {
            get
            {
                lock (_progress_stat)
                {
                    // Counts distinct ports, not calls: recording the same port again overwrites
                    // its entry, so Progress only climbs when a new port is recorded.
                    return (uint)_progress_stat.Count;
                }
            }
        }

        public abstract void Execute();

        public abstract void Terminate(JobStatus stat);

        /// <summary>
        /// ポートの接続結果を記録する
        /// </summary>
        public void set_progress_stat(TargetPort port, bool result)
        {
            lock (_progress_stat)
            {
                _progress_stat[port] = result;
            }
            // Raised after the lock is released, and also when an existing entry was only
            // overwritten, so subscribers can read Progress without the lock being held.
            NotifyPropertyChanged("Progress");
        }

        /// <summary>
        /// ポートの接続結果（未記録なら false）
        /// </summary>
        public bool is_success(TargetPort port)
        {
            bool result;
            lock (_progress_stat)
            {
                // A port never recorded counts as a failure, the same as one recorded false.
                return _progress_stat.TryGetValue(port, out result) && result;
            }
        }

        /// <summary>
        /// 接続結果（80, 50000, 50001, 50002, 61616 の順）
        /// </summary>
        public bool[] GetConnectStat()
        {
            // Each is_success call takes the lock on its own, not once for the whole array.
            return _PORTS.Select(is_success).ToArray();
        }

        public bool IsSuccessedAll()
        {
            return GetConnectStat().All(result => result);
        }

        protected void RaiseTaskFinishEvent(JobStatus stat)
        {
            if (TaskFinished != null)
            {
                TaskFinished(this, new TaskEventArgs(stat));
            }
        }

        protected void NotifyPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}

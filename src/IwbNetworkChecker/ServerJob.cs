/*
 * Runs the listening side of the check. Execute starts one CdtInfoServer per checked port and
 * subscribes to their property changes. The handler turns those changes into address updates and
 * progress notifications, and calls Terminate once no server is still running. Terminate stops all
 * servers under a lock and raises the base job's finish event with the chosen status. GetSpeed and
 * GetConnectionResult expose the measured speed and the per-port results, and the time_out flag is
 * passed unchanged to every server.
 */
using System;

namespace Garnovo.IwbNetworkChecker
{
    using Define;
    using ViewModel;
    using Properties;

    /// <summary>
    /// 待ち受け処理
    /// </summary>
    internal class ServerJob : BaseJob, IDisposable
    {
        #region Field

        // クラス専用ロガー
        static readonly Logger _logger = new Logger(typeof(ServerJob).Name);

        // 情報サーバリスト
        CdtInfoServer[] _info_servers;

        // タイムアウトフラグ 時間短縮の場合 true
        bool _time_out;

        // 動作記録管理クラス
        Report _report = new Report();

        #endregion

        #region Constructor

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="time_out">時間短縮</param>
        public ServerJob(bool time_out) :
            base(Role.Server)
        {
            _time_out = time_out;
        }

        #endregion

        #region Override

        /// <summary>
        /// 待ち受け処理を実行する。
        /// </summary>
        public override void Execute()
        {
            _logger.Info("server preparing...");

            // Status is Prepare while the servers are built and becomes Running only after all of
            // them have been started.
            Status = JobStatus.Prepare;

            // 設定情報の読み込み
            NccAppConfig config = new NccAppConfig();

            // The ports come from a freshly constructed NccAppConfig, so they are its constructor
            // defaults (80, 50000, 50001, 50002, 61616), not values loaded from a file. Each
            // server reports progress through the base set_progress_stat.
            _info_servers = new CdtInfoServer[] {
                    new CdtInfoServer(_time_out, TargetPort.Version, DataTitle.STR_VERSION,        config.HttpTarget.Number,         (type, result) => { set_progress_stat(type, result); }),
                    new CdtInfoServer(_time_out, TargetPort.Information, DataTitle.STR_INFORMATION, config.InformationTarget.Number,  (type, result) => { set_progress_stat(type, result); }),
                    new CdtInfoServer(_time_out, TargetPort.ImageSend, DataTitle.STR_IMG_SEND,    config.ImageSendTarget.Number,    (type, result) => { set_progress_stat(type, result); }),
                    new CdtInfoServer(_time_out, TargetPort.ImageReceive, DataTitle.STR_IMG_RECEIVE, config.ImageReceiveTarget.Number, (type, result) => { set_progress_stat(type, result); }),
                    new CdtInfoServer(_time_out, TargetPort.Message, DataTitle.STR_MESSAGE,     config.MessageTarget.Number,      (type, result) => { set_progress_stat(type, result); }),
                };

            foreach (var info in _info_servers)
            {
                // Subscribing before Start means changes a server raises once it is running reach
                // the handler.
                info.PropertyChanged += OnPropertyChangedHandler;
                info.Start();
            }

            Status = JobStatus.Running;

            _logger.Debug("...server preparing");
        }

        /// <summary>
        /// 待ち受け処理を終了する。
        /// </summary>
        /// <param name="stat">終了要因</param>
        public override void Terminate(JobStatus stat)
        {
            _logger.Debug("server terminate...");

            // Dispose stops every server. Execute must have run first, because _info_servers is
            // only assigned there.
            lock (this) {
                Dispose();
            }

            // The finish event is raised only after every server has been told to stop.
            RaiseTaskFinishEvent(stat);

            _logger.Info("...server terminate");
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            foreach (var info in _info_servers) {
                info.Stop();
            }
        }

        #endregion

        #region Method

        /// <summary>
        /// 通信速度を取得する。
        /// </summary>
        /// <returns>通信速度</returns>
        public double GetSpeed()
        {
            // Returns the first non-NaN Speed in array order, so the Version server's value wins
            // when it has one. It returns NaN before Execute has run or when no server has
            // measured a speed.
            if (_info_servers != null) {
                foreach (var info in _info_servers) {
                    if (!double.IsNaN(info.Speed)) {
                        _logger.Debug("server speed failed.");
                        return info.Speed;
                    }
                }
            }

            return double.NaN;
        }

        /// <summary>
        /// 通信確認結果を取得する。
        /// </summary>
        /// <returns>通信確認結果</returns>
        public bool[] GetConnectionResult()
        {
            return GetConnectStat();
        }

        #endregion

        #region Event Handler

        /// <summary>
        /// 条件変更イベントハンドラ
        /// </summary>
        /// <param name="sender">発信元</param>
        /// <param name="args">変更したプロパティ名等付加情報</param>
        private void OnPropertyChangedHandler(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            _logger.Info("connection property changed...");

            switch (args.PropertyName)
            {
                // クライアント情報 アドレスの更新
                case CdtInfoServer.PropName.CLIENT_ADDRESS:
                    var info = sender as CdtInfoServer;
                    if (info != null)
                    {
                        // Address is written only when it differs, so repeated notifications of
                        // the same client cause no extra change or log line.
                        if (Address != info.ClientAddress)
                        {
                            Address = info.ClientAddress;
                            _logger.Debug("cilent address updated : " + Address);
                        }
                    }
                    break;

                // クライアント情報 接続済数の更新
                case CdtInfoServer.PropName.CONNECTION_COUNT:
                    // A change in the connection count is passed on to listeners as a change of
                    // the base Progress value.
                    NotifyPropertyChanged("Progress");
                    _logger.Debug("received connection : " + Progress);
                    break;

                // サーバ情報 ジョブ終了
                case CdtInfoServer.PropName.STATUS:
                    _logger.Debug("finished some session.");

                    // Locking the array means status changes handled on different threads are
                    // evaluated one at a time.
                    lock (_info_servers)
                    {
                        // 待ち受け中の接続があるか
                        bool remain = false;
                        // 終了要因を予想
                        JobStatus stat = JobStatus.Finished;
                        // Any server that is neither Finished nor Failed ends the scan and
                        // postpones termination. For example, statuses Finished, Failed, Finished,
                        // Finished, Finished end with Terminate(Failed), and all five Finished end
                        // with Terminate(Finished).
                        foreach (var info_item in _info_servers)
                        {
                            // 未処理の接続が存在するか
                            if (info_item.Status != JobStatus.Finished &&
                                info_item.Status != JobStatus.Failed)
                            {
                                remain = true;
                                _logger.Debug("some session remains.");
                                break;
                            }
                            
                            // 異常終了が含まれているか
                            if (info_item.Status == JobStatus.Failed)
                            {
                                stat = JobStatus.Failed;
                                _logger.Warn("some session failed.");
                            }
                        }

                        if (!remain)
                        {
                            // Called while holding the lock on _info_servers, and Terminate then
                            // also takes lock(this).
                            Terminate(stat);
                        }
                    }
                    break;
            }
        }
        #endregion

    }
}

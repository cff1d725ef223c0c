/*
 * Runs a two-session network check between this machine and a peer and exposes its state to
 * bindings. Start runs a ServerJob or a ClientJob first, depending on StartRole. When that job
 * raises TaskFinished, its handler detaches it and starts the other kind of job, and when the
 * second job finishes the session ends at PFin. SessionProgress is the state both task handlers
 * switch on, moving through P0th, P1st, P2nd and PFin. Each job's PropertyChanged is forwarded as
 * a ServerProgress or ClientProgress notification, and GetResult grades the check from both jobs'
 * status, port results and speeds.
 */
using System;
using System.ComponentModel;
using System.Net;
using Garnovo.IwbNetworkChecker.Define;
using System.Windows;
using System.Threading;
using Garnovo.IwbNetworkChecker.Control;

namespace Garnovo.IwbNetworkChecker.ViewModel
{
    internal class ConnectionViewModel : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged implements
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region member for interface
        private IPAddress _server_address;
        public IPAddress ServerAddress
        {
            get
            {
                return _server_address;
            }
            set
            {
                _server_address = value;
                // Always notifies, even when the same address is set again. In a client-first
                // session this is the address the client job connects to.
                NotifyPropertyChanged(PropName.SERVER_ADDRESS);
            }
        }

        private IPAddress _client_address;
        public IPAddress ClientAddress
        {
            get
            {
                return _client_address;
            }
            set
            {
                _client_address = value;
                NotifyPropertyChanged(PropName.CLIENT_ADDRESS);
            }
        }

        private ProcessProgress _session_progress;
        public ProcessProgress SessionProgress
        {
            get
            {
                return _session_progress;
            }
            set
            {
                if (_session_progress != value)
                {
                    _session_progress = value;
                    NotifyPropertyChanged(PropName.SESSION_PROGRESS);
                }
            }
        }

        private Role _role;
        public Role StartRole
        {
            get
            {
                return _role;
            }
            set
            {
                if (_role != value)
                {
                    _role = value;
                    NotifyPropertyChanged(PropName.ROLE);
                }
            }
        }

        private static readonly Logger _logger = new Logger(typeof(ConnectionViewModel).Name);
        #endregion

        #region member internal use
        private ServerJob _server_job;
        private ClientJob _client_job;

        /// <summary>
        /// Seconds to wait between the two sessions; it is multiplied by 1000 for Thread.Sleep, so
        /// 5 means 5000 ms.
        /// </summary>
        private int _CHANGE_INTERVAL = 5;
        #endregion

        #region property for bind

        public uint ServerProgress
        {
            // The assigned value is ignored: setting this only raises the change notification,
            // after which bindings re-read the getter, which asks the job itself. ClientProgress
            // works the same way.
            set
            {
                NotifyPropertyChanged(PropName.SERVER_PROGRESS);
            }
            get
            {
                if (_server_job == null)
                {
                    return 0;
                }
                else
                {
                    return _server_job.Progress;
                }
            }
        }


        public uint ClientProgress
        {
            set
            {
                NotifyPropertyChanged(PropName.CLIENT_PROGRESS);
            }
            get
            {
                if (_client_job == null)
                {
                    return 0;
                }
                else
                {
                    return _client_job.Progress;
                }
            }
        }

        public uint CurrentProgress
        {
            get
            {
                // Follows the job that get_target_job reports as running. In P0th and PFin there
                // is none, so the role comes back Nil and this reads 0. This class raises no
                // notification for this property.
                Role role = get_target_role();
                if (Role.Server == role)
                {
                    return ServerProgress;
                }
                else if (Role.Client == role)
                {
                    return ClientProgress;
                }
                return 0;
            }
        }

        public uint ProgressMax
        {
            get
            {
                return BaseJob.PROGRESS_MAX_COUNT;
            }
        }

        /// <summary>
        /// サーバ受信キロバイトパーセック
        /// </summary>
        public double ServerSpeed
        {
            get
            {
                if (_server_job == null)
                {
                    // NaN, not 0, until a server job exists; ClientSpeed does the same for the
                    // client job.
                    return double.NaN;
                }
                else
                {
                    return _server_job.GetSpeed();
                }
            }
        }
        /// <summary>
        /// クライアント受信キロバイトパーセック
        /// </summary>
        public double ClientSpeed
        {
            get
            {
                if (_client_job == null)
                {
                    return double.NaN;
                }
                else
                {
                    return _client_job.Speed;
                }
            }
        }
        #endregion

        #region method
        public ConnectionViewModel()
        {
            _server_job = null;
            _client_job = null;
            // P0th is the state both task handlers treat as having no job yet, and Start relies on
            // it to create the first job.
            SessionProgress = ProcessProgress.P0th;
        }
        /// <summary>
        /// 通信開始
        /// </summary>
        public void Start()
        {
            _logger.Debug("start connection...");
            // The handlers ignore their args, so calling one directly with null while
            // SessionProgress is P0th creates and runs the first job. A server job's Execute runs
            // on this thread, and a client job's runs on a new one. If StartRole is neither Server
            // nor Client, nothing starts.
            if (Role.Server == this.StartRole)
            {
                // start server
                OnServerTaskUpdateEvent(this, null);
            }
            else if (Role.Client == this.StartRole)
            {
                // start client
                OnClientTaskUpdateEvent(this, null);
            }
            _logger.Debug("...end connection");
        }

        /// <summary>
        /// 終了要求
        /// </summary>
        public void Stop(JobStatus stat)
        {
            // sever & client 両方に発行して、TaskFinished を待つ。
            if (_server_job != null)
            {
                // SessionProgress is left as it is. If the first job raises TaskFinished in P1st,
                // its handler still starts the second session. A job already detached after the
                // first session is terminated but no longer drives the session.
                _server_job.Terminate(stat);
            }

            if(_client_job != null)
            {
                _client_job.Terminate(stat);
            }
        }

        /// <summary>
        /// セッションを最後まで進めて、終了要求
        /// </summary>
        /// <param name="stat"></param>
        public void StopWithForth(JobStatus stat)
        {
            // PFin is set first so that a TaskFinished raised by the termination matches none of
            // the handlers' branches, and no next job is created.
            this.SessionProgress = ProcessProgress.PFin;
            this.Stop(stat);
        }

        /// <summary>
        /// 判定
        /// </summary>
        /// <returns></returns>
        public ResultStatus GetResult()
        {
            // Bad is the default and is kept when no branch matches. The branches run top to
            // bottom and the first true one decides, so with two numeric speeds the slower side
            // sets the grade. For example, server 600000 and client 300000 pass the 200000 test
            // but fail the 512000 one, giving Good. Both at or above 512000 give Fine, and either
            // below 200000 gives Soso.
            ResultStatus result = ResultStatus.Bad;
            if (_server_job == null || _client_job == null)
            {
                // どちらかNULLならバッド
                result = ResultStatus.Bad;
            }
            else if (_server_job.Status == JobStatus.Failed
                || _client_job.Status == JobStatus.Failed)
            {
                // どちらかFailedならバッド
                result = ResultStatus.Bad;
            }
            else if (false == _server_job.IsSuccessedAll()
                || false == _client_job.IsSuccessedAll())
            {
                // 未接続ポートが１つでもあるならバッド
                result = ResultStatus.Bad;
            }
            else if (200 * 1000 > _server_job.GetSpeed()
                || 200 * 1000 > _client_job.Speed)
            {
                // どちらかが200K未満ならソーソー
                result = ResultStatus.Soso;
            }
            else if (512 * 1000 > _server_job.GetSpeed()
                || 512 * 1000 > _client_job.Speed)
            {
                // どちらかが512K未満ならグット
                result = ResultStatus.Good;
            }
            else if (512 * 1000 <= _server_job.GetSpeed()
                || 512 * 1000 <= _client_job.Speed)
            {
                // どちらかが512K以上ならファイン
                result = ResultStatus.Fine;
            }

            // NaN fails every comparison. Two NaN speeds leave Bad, while one NaN and the other at
            // or above 512000 still reaches Fine.
            return result;
        }

        /// <summary>
        /// ポートごとの接続結果を返す
        /// </summary>
        /// <returns>ポートごとの接続結果</returns>
        public bool[] GetServerPortResult()
        {
            if (_server_job == null)
            {
                // Five false entries while no server job exists, the same count as
                // BaseJob.PROGRESS_MAX_COUNT.
                return new bool[5];
            }
            else
            {
                // The server side comes from ServerJob's own GetConnectionResult, while the client
                // side uses BaseJob.GetConnectStat.
                return _server_job.GetConnectionResult();
            }
        }
        public bool[] GetClientPortResult()
        {
            if (_client_job == null)
            {
                return new bool[5];
            }
            else
            {
                return _client_job.GetConnectStat();
            }
        }
        #endregion

        #region method intenal use
        protected void NotifyPropertyChanged(string prop_name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(prop_name));
            }
        }

        /// <summary>
        /// These names are passed to PropertyChanged, and each must equal its public property's
        /// name exactly for bindings to refresh.
        /// </summary>
        internal class PropName
        {
            public const string SERVER_ADDRESS = "ServerAddress";
            public const string CLIENT_ADDRESS = "ClientAddress";
            public const string SESSION_PROGRESS = "SessionProgress";
            public const string ROLE = "StartRole";
            public const string SERVER_PROGRESS = "ServerProgress";
            public const string CLIENT_PROGRESS = "ClientProgress";
            public const string SERVER_SPEED = "ServerSpeed";
            public const string CLIENT_SPEED = "ClientSpeed";
        }
        #endregion



        #region Job prop updated event handler
        private void OnServerJobPropertyUpdated(object sender, PropertyChangedEventArgs args)
        {
            // Runs on whichever thread the server job raised PropertyChanged from. Only "Progress"
            // is forwarded, re-raised as ServerProgress through its notifying setter; "Address"
            // and any other name are ignored.
            switch (args.PropertyName)
            {
                case "Progress":
                    ServerProgress = _server_job.Progress;
                    _logger.Debug("reached data for server : " + ServerProgress);
                    break;

                case "Address":
                default:
                    break;
            }
        }

        private void OnClientJobPropertyUpdated(object sender, PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                case "Progress":
                    ClientProgress = _client_job.Progress;
                    _logger.Debug("reached data for client : " + ClientProgress);
                    break;

                case "Address":
                default:
                    break;
            }
        }
        #endregion

        #region Job task finished event handler
        /// <summary>
        /// Called first by Start and then as the server job's TaskFinished handler;
        /// SessionProgress, not sender or args, decides which step runs.
        /// </summary>
        private void OnServerTaskUpdateEvent(object sender, TaskEventArgs args)
        {
            _logger.Debug("server task finished...");
            if (ProcessProgress.P0th == SessionProgress)
            {
                // first
                _logger.Debug(" create server object.");
                _server_job = new ServerJob(true);
                _server_job.TaskFinished += OnServerTaskUpdateEvent;
                _server_job.PropertyChanged += OnServerJobPropertyUpdated;
                this.SessionProgress = ProcessProgress.P1st;

                // SessionProgress is already P1st and both handlers are attached before Execute,
                // so a TaskFinished raised while Execute runs lands in the P1st branch.
                _server_job.Execute();
            }
            else if (this.SessionProgress == ProcessProgress.P1st)
            {
                // first session finished.
                // create next session.
                _logger.Info(" finished 1st session...");
                // Detached so this job's later events no longer drive the session; from here on,
                // the client job's handler does.
                _server_job.TaskFinished -= OnServerTaskUpdateEvent;
                _server_job.PropertyChanged -= OnServerJobPropertyUpdated;

                // 次の接続のため数秒スリープ(ポート解放まで猶予を持つ)
                if (null != _server_job.Address)
                {
                    // nullはエラー時
                    Thread.Sleep(_CHANGE_INTERVAL * 1000);
                }

                // The client connects to the address the server job holds, and the same address is
                // shown as ClientAddress.
                _client_job = new ClientJob();
                _client_job.TaskFinished += OnClientTaskUpdateEvent;
                _client_job.PropertyChanged += OnClientJobPropertyUpdated;
                _client_job.Address = _server_job.Address;
                ClientAddress = _server_job.Address;
                // Set before the thread starts, so the client job's TaskFinished is handled by the
                // P2nd branch of OnClientTaskUpdateEvent.
                this.SessionProgress = ProcessProgress.P2nd;
                _logger.Debug(" 2nd connection execute...");

                // A new thread, so this handler, and the server job that raised the event, can
                // return.
                new Thread(delegate()
                {
                    _client_job.Execute();
                }).Start();

            }
            else if (this.SessionProgress == ProcessProgress.P2nd)
            {
                // Reached when the server job ran second, as in a client-first session, because a
                // server-first session detached it at P1st.
                _server_job.TaskFinished -= OnServerTaskUpdateEvent;
                _server_job.PropertyChanged -= OnServerJobPropertyUpdated;

                this.SessionProgress = ProcessProgress.PFin;
            }
            
        }

        private void OnClientTaskUpdateEvent(object sender, TaskEventArgs args)
        {
            if (ProcessProgress.P0th == SessionProgress)
            {
                // first
                _logger.Debug(" create client object.");
                _client_job = new ClientJob();
                _client_job.TaskFinished += OnClientTaskUpdateEvent;
                _client_job.PropertyChanged += OnClientJobPropertyUpdated;
                // The client-first target is whatever ServerAddress holds at this point.
                _client_job.Address = ServerAddress;
                this.SessionProgress = ProcessProgress.P1st;

                new System.Threading.Thread(delegate()
                {
                    _client_job.Execute();
                }).Start();
            }
            else if (this.SessionProgress == ProcessProgress.P1st)
            {
                // The second session's server job is built and run inside one action, so it can be
                // posted to the UI dispatcher instead of running on the client job's thread.
                Action ac = delegate()
                {
                    _client_job.TaskFinished -= OnClientTaskUpdateEvent;
                    _client_job.PropertyChanged -= OnClientJobPropertyUpdated;
                    // 前回Client -> 今回Server
                    _server_job = new ServerJob(true);
                    _server_job.TaskFinished += OnServerTaskUpdateEvent;
                    _server_job.PropertyChanged += OnServerJobPropertyUpdated;
                    this.SessionProgress = ProcessProgress.P2nd;
                    _logger.Debug(" 2nd connection execute...");
                    _server_job.Execute();
                };

                // BeginInvoke only queues the action, so SessionProgress stays P1st until the
                // dispatcher runs it. With no WPF Application or dispatcher, the action runs at
                // once on the current thread.
                if (null != Application.Current && null != Application.Current.Dispatcher)
                {
                    Application.Current.Dispatcher.BeginInvoke(ac);
                }
                else
                {
                    ac.Invoke();
                }
            }
            else if (ProcessProgress.P2nd == this.SessionProgress)
            {
                _logger.Info(" last connection finished.");
                // Reached when the client job ran second, as in a server-first session.
                _client_job.TaskFinished -= OnClientTaskUpdateEvent;
                _client_job.PropertyChanged -= OnClientJobPropertyUpdated;
                this.SessionProgress = ProcessProgress.PFin;
            }
        }
        #endregion

        #region private method
        /// <summary>
        /// 実行途中ジョブを返す (first -> first, second -> second)
        /// </summary>
        /// <returns></returns>
        private BaseJob get_target_job()
        {
            BaseJob job = null;

            // Maps start role and phase to the running job. Server-first P1st and client-first
            // P2nd give the server job, the two mirror cases give the client job, and P0th or PFin
            // give null.
            if ((Role.Server == StartRole && ProcessProgress.P1st == SessionProgress)
                || (Role.Client == StartRole && ProcessProgress.P2nd == SessionProgress))
            {
                // サーバが実行役との印
                job = _server_job;
            }
            else if ((Role.Server == StartRole && ProcessProgress.P2nd == SessionProgress)
                || (Role.Client == StartRole && ProcessProgress.P1st == SessionProgress))
            {
                // クライアントが実行役との印
                job = _client_job;
            }

            return job;
        }
        /// <summary>
        /// ユーザが選択したサーバ、クライアントの選択を返す
        /// </summary>
        /// <returns></returns>
        private Role get_target_role()
        {
            BaseJob job = get_target_job();

            if (job != null)
            {
                // This is the role the job was constructed with, not StartRole.
                return job.Role;
            }

            return Role.Nil;
        }

        private bool is_server_all_failed()
        {
            bool result = true;

            foreach (bool res in _server_job.GetConnectionResult())
            {
                if (true == res)
                {
                    result = false;
                    break;
                }
            }
            return result;
        }

        #endregion
    }
}

/*
 * Shows the two computers of a speed test, their addresses, a phase animation, two transfer
 * progress bars and the measured server and client bit rates, and switches which of these are
 * visible by role and phase. Values arrive through dependency properties whose change callbacks
 * forward to write-only CLR setters, and those setters push the numbers into the child bars and
 * labels. The Status setter swaps the animation image for each phase. SetControlStatus then picks
 * the layout for the current StartRole and Status, and StartAnimation starts the bar for the
 * direction being measured, so Status and StartRole must be set before those two calls.
 * StopAnimation halts everything.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Garnovo.IwbNetworkChecker.Control
{
    /// <summary>
    /// Interaction logic for ServerClientControl.xaml
    /// </summary>
    public partial class ServerClientControl : UserControl
    {
        /// <summary>
        /// The max and progress properties default to uint.MinValue, which is zero, so both bars
        /// start from a zero limit and zero progress until values are assigned.
        /// </summary>
        private static readonly DependencyProperty ServerProgressMaxProperty = DependencyProperty.Register("ServerProgressMax", typeof(uint), typeof(ServerClientControl), new FrameworkPropertyMetadata(uint.MinValue));
        private static readonly DependencyProperty ClientProgressMaxProperty = DependencyProperty.Register("ClientProgressMax", typeof(uint), typeof(ServerClientControl), new FrameworkPropertyMetadata(uint.MinValue));
        private static readonly DependencyProperty ServerProgressProperty = DependencyProperty.Register("ServerProgress", typeof(uint), typeof(ServerClientControl), new FrameworkPropertyMetadata(uint.MinValue));
        /// <summary>
        /// Changing ClientProgress through the property system, for example from a binding, runs
        /// OnClientProgressChanged, which copies the new value into the client-to-server bar.
        /// </summary>
        private static readonly DependencyProperty ClientProgressProperty = DependencyProperty.Register("ClientProgress", typeof(uint), typeof(ServerClientControl), new FrameworkPropertyMetadata(uint.MinValue, new PropertyChangedCallback(OnClientProgressChanged)));
        /// <summary>
        /// The speed callbacks call the CLR setters, which call SetValue again with the same value;
        /// WPF raises no change callback when the value is unchanged, so the round trip ends after
        /// one pass.
        /// </summary>
        private static readonly DependencyProperty ServerSpeedProperty = DependencyProperty.Register("ServerSpeed", typeof(double), typeof(ServerClientControl), new FrameworkPropertyMetadata(0d, new PropertyChangedCallback(OnServerSpeedChanged)));
        private static readonly DependencyProperty ClientSpeedProperty = DependencyProperty.Register("ClientSpeed", typeof(double), typeof(ServerClientControl), new FrameworkPropertyMetadata(0d, new PropertyChangedCallback(OnClientSpeedChanged)));
        /// <summary>
        /// Status has no change callback, so the image swap in the Status setter runs only when the
        /// CLR property itself is assigned.
        /// </summary>
        private static readonly DependencyProperty StatusProperty = DependencyProperty.Register("Status", typeof(Define.ProcessProgress), typeof(ServerClientControl), new FrameworkPropertyMetadata(Define.ProcessProgress.P0th));
        private static readonly DependencyProperty RoleProperty = DependencyProperty.Register("Role", typeof(Define.Role), typeof(ServerClientControl), new FrameworkPropertyMetadata(Define.Role.Server));
        /// <summary>
        /// The address properties are registered under the same names as the CLR properties; their
        /// callbacks write the new address into the matching label as text.
        /// </summary>
        private static readonly DependencyProperty ServerAddressProperty = DependencyProperty.Register("ServerAddress", typeof(IPAddress), typeof(ServerClientControl), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnServerAddressChanged)));
        private static readonly DependencyProperty ClientAddressProperty = DependencyProperty.Register("ClientAddress", typeof(IPAddress), typeof(ServerClientControl), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnClientAddressChanged)));

        /// <summary>
        /// Write-only: sets the server-to-client bar's limit first, then records the same value in
        /// the dependency property.
        /// </summary>
        public uint ServerProgressMax
        {
            set
            {
                this._prog_s2c.CountMax = value;
                this.SetValue(ServerProgressMaxProperty, value);
            }
        }

        /// <summary>
        /// Same pattern as ServerProgressMax, for the client-to-server bar.
        /// </summary>
        public uint ClientProgressMax
        {
            set
            {
                this._prog_c2s.CountMax = value;
                this.SetValue(ClientProgressMaxProperty, value);
            }
        }

        /// <summary>
        /// Write-only and not stored in a dependency property; the value goes straight to the
        /// server-to-client bar.
        /// </summary>
        public uint ServerProgress
        {
            set {
                this._prog_s2c.CurrentProgress = value;
            }
        }

        /// <summary>
        /// Reached from OnClientProgressChanged as well as by direct assignment; either way the
        /// value ends up in the client-to-server bar.
        /// </summary>
        public uint ClientProgress
        {
            set {
                this._prog_c2s.CurrentProgress = value;
            }
        }

        private static void OnClientProgressChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ServerClientControl sc = obj as ServerClientControl;
            if (sc != null) {
                sc.ClientProgress = (uint)e.NewValue;
            }
        }

        /// <summary>
        /// Writes the text returned by Utils.ConvertUnitToString into one label and picks the unit
        /// for the neighbouring label with strict greater-than tests: 1,500,000 gives "M bps",
        /// exactly 1,000,000 gives "k bps", and exactly 1,000 or below, including zero, gives "
        /// bps".
        /// </summary>
        public double ServerSpeed
        {
            set {
                this._lbl_server_speed.Content = Utils.ConvertUnitToString(value, false);
                if (value > Utils.MEGA) {
                    this._lbl_speed1.Content = "M bps";
                }
                else if (value > Utils.KILO) {
                    this._lbl_speed1.Content = "k bps";
                }
                else {
                    this._lbl_speed1.Content = " bps";
                }
                // Stored last so the dependency property holds the value just displayed; the
                // callback it triggers re-enters this setter only once, as noted at the
                // registration.
                this.SetValue(ServerSpeedProperty, value);
            }
        }

        private static void OnServerSpeedChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ServerClientControl sc = obj as ServerClientControl;
            if (sc != null) {
                sc.ServerSpeed = (double)e.NewValue;
            }
        }

        /// <summary>
        /// Same unit rule as ServerSpeed, applied to the client speed label and its unit label.
        /// </summary>
        public double ClientSpeed
        {
            set {
                this._lbl_client_speed.Content = Utils.ConvertUnitToString(value, false);
                if (value > Utils.MEGA) {
                    this._lbl_speed2.Content = "M bps";
                }
                else if (value > Utils.KILO) {
                    this._lbl_speed2.Content = "k bps";
                }
                else {
                    this._lbl_speed2.Content = " bps";
                }
                this.SetValue(ClientSpeedProperty, value);
            }
        }

        private static void OnClientSpeedChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ServerClientControl sc = obj as ServerClientControl;
            if (sc != null) {
                sc.ClientSpeed = (double)e.NewValue;
            }
        }

        /// <summary>
        /// The address callbacks cast the new value to IPAddress; a null value reaches the setter
        /// unchanged and is shown as empty text.
        /// </summary>
        private static void OnServerAddressChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ServerClientControl sc = obj as ServerClientControl;
            if (sc != null) {
                sc.ServerAddress = (IPAddress)e.NewValue;
            }
        }

        private static void OnClientAddressChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ServerClientControl sc = obj as ServerClientControl;
            if (sc != null) {
                sc.ClientAddress = (IPAddress)e.NewValue;
            }
        }

        /// <summary>
        /// The getter reads the dependency property, so the early return below compares against the
        /// stored phase.
        /// </summary>
        public Define.ProcessProgress Status
        {
            get => (Define.ProcessProgress)GetValue(StatusProperty);

            set
            {
                // Returns early on an unchanged phase so the animation is not stopped and
                // restarted needlessly.
                if (Status == value) return;
                this.SetValue(StatusProperty, value);
                // The animation is stopped before its image changes and restarted afterwards; for
                // P0th and PFin no new image is loaded, so the previous one simply restarts.
                this._prg_anime.Stop();
                if (this.Status == Define.ProcessProgress.P1st) {
                    // Phase one and phase two each have their own animation image, loaded from the
                    // application's embedded resources through a relative pack path.
                    var uri = new Uri("/IwbNetworkChecker;component/Images/img_135.png",
                                      UriKind.Relative);
                    var source = new BitmapImage(uri);
                    this._prg_anime.Source = source;
                }
                else if (this.Status == Define.ProcessProgress.P2nd) {
                    var uri = new Uri("/IwbNetworkChecker;component/Images/img_135.2.png",
                                      UriKind.Relative);
                    var source = new BitmapImage(uri);
                    this._prg_anime.Source = source;
                }
                this._prg_anime.Start();
            }
        }

        /// <summary>
        /// 通信開始を行う側か受け取る側かを表す値を取得または設定する。
        /// </summary>
        public Define.Role StartRole
        {
            // Read by SetControlStatus and StartAnimation to choose the picture, the highlighted
            // label and the bar to run; defaults to Server.
            get { return (Define.Role)GetValue(RoleProperty); }
            set { SetValue(RoleProperty, value); }
        }

        public IPAddress ServerAddress
        {
            // Parses the label text back into an address rather than keeping a field. A null or
            // unparsable label, including the empty text the setter writes for a null address,
            // makes Parse throw, and the getter then returns null.
            get
            {
                try {
                    return IPAddress.Parse(this._lbl_server_address.Content as string);
                }
                catch (Exception) {
                    // error 時はNULLを返す
                }
                return null;
            }
            set {
                // A null address is shown as empty text, which the getter turns back into null.
                this._lbl_server_address.Content = value?.ToString() ?? "";
            }
        }

        /// <summary>
        /// クライアントのIPアドレスを取得する。(XAML中で自動的に呼ばれる)
        /// </summary>
        public IPAddress ClientAddress
        {
            // Same parse-or-null rule as ServerAddress, applied to the client address label.
            get
            {
                try {
                    return IPAddress.Parse(this._lbl_client_address.Content as string);
                }
                catch (Exception) {
                    // error 時はNULLを返す
                }
                return null;
            }
            set
            {
                this._lbl_client_address.Content = value?.ToString() ?? "";
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ServerClientControl()
        {
            InitializeComponent();
        }

        #region +++++パブリック メソッド+++++
        /// <summary>
        /// 画面の状態を設定する。
        /// </summary>
        public void SetControlStatus()
        {
            // Role decides only the picture and which "your computer" label is visible. Both
            // branches pick the same layout for each Status, and a Status outside the four handled
            // values leaves the speed labels and bars as they were.
            if (this.StartRole == Define.Role.Server) {
                var uri = new Uri("/IwbNetworkChecker;component/Images/img_042.png",
                                  UriKind.Relative);
                var source = new BitmapImage(uri);
                this._img_s_and_c.Source = source;

                this._lbl_your_computer_s.Visibility = Visibility.Visible;
                this._lbl_your_computer_c.Visibility = Visibility.Hidden;

                // 開始前はプログレスバーとかを表示していないように。
                if (this.Status == Define.ProcessProgress.P0th) {
                    this.set_control_nill();
                }
                else if (this.Status == Define.ProcessProgress.P1st) {
                    this.set_control_s2c_1st();
                }
                else if (this.Status == Define.ProcessProgress.P2nd) {
                    this.set_control_s2c_2nd();
                }
                else if (this.Status == Define.ProcessProgress.PFin) {
                    this.set_control_result();
                }
            }
            else {
                var uri = new Uri("/IwbNetworkChecker;component/Images/img_043.png",
                                  UriKind.Relative);
                var source = new BitmapImage(uri);
                this._img_s_and_c.Source = source;

                this._lbl_your_computer_s.Visibility = Visibility.Hidden;
                this._lbl_your_computer_c.Visibility = Visibility.Visible;

                // 開始前はプログレスバーとかを表示していないように。
                if (this.Status == Define.ProcessProgress.P0th) {
                    this.set_control_nill();
                }
                else if (this.Status == Define.ProcessProgress.P1st) {
                    this.set_control_s2c_1st();
                }
                else if (this.Status == Define.ProcessProgress.P2nd) {
                    this.set_control_s2c_2nd();
                }
                else if (this.Status == Define.ProcessProgress.PFin) {
                    this.set_control_result();
                }
            }
        }

        /// <summary>
        /// サーバのIPアドレスを非表示にする。
        /// </summary>
        public void DisableServerIPAddressView()
        {
            // Hides only the server address value label, leaving its caption label visible.
            this._lbl_server_address.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// クライアントのIPアドレスを非表示にする。
        /// </summary>
        public void DisableClientIPAddressView()
        {
            // Hides both the caption label and the value label for the client address.
            this._lbl_ipaddress2.Visibility = Visibility.Hidden;
            this._lbl_client_address.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// アニメーションを開始する。
        /// </summary>
        public void StartAnimation()
        {
            // The phase animation always starts. The bar that runs depends on which side sends in
            // this phase: for either role, phase one runs the server-to-client bar and phase two
            // the client-to-server bar, the ones SetControlStatus shows. In P0th and PFin neither
            // branch matches, so both bars keep their current state.
            this._prg_anime.Start();
            // && binds tighter than ||, so each condition reads as two role-and-phase pairs joined
            // by or.
            if (this.StartRole == Define.Role.Server && this.Status == Define.ProcessProgress.P1st ||
                this.StartRole == Define.Role.Client && this.Status == Define.ProcessProgress.P1st) {
                this._prog_s2c.Start();
                this._prog_c2s.Stop();

            }
            else if (this.StartRole == Define.Role.Server && this.Status == Define.ProcessProgress.P2nd ||
                     this.StartRole == Define.Role.Client && this.Status == Define.ProcessProgress.P2nd) {
                this._prog_s2c.Stop();
                this._prog_c2s.Start();
            }
        }

        /// <summary>
        /// アニメーションを停止させる。
        /// </summary>
        public void StopAnimation()
        {
            // Stops the animation and both bars, whatever the role or phase.
            this._prg_anime.Stop();
            this._prog_s2c.Stop();
            this._prog_c2s.Stop();
        }

        #endregion

        #region +++++プライベート メソッド群
        /// <summary>
        /// Phase layouts: P0th hides all speed labels and bars, P1st shows only the
        /// server-to-client bar, P2nd shows the server speed and the client-to-server bar, and PFin
        /// shows both speeds with no bars.
        /// </summary>
        private void set_control_nill()
        {
            this._lbl_server_speed.Visibility = Visibility.Hidden;
            this._lbl_speed1.Visibility = Visibility.Hidden;
            this._prog_s2c.Visibility = Visibility.Hidden;

            this._lbl_client_speed.Visibility = Visibility.Hidden;
            this._lbl_speed2.Visibility = Visibility.Hidden;
            this._prog_c2s.Visibility = Visibility.Hidden;
        }

        private void set_control_s2c_1st()
        {
            this._lbl_server_speed.Visibility = Visibility.Hidden;
            this._lbl_speed1.Visibility = Visibility.Hidden;
            this._prog_s2c.Visibility = Visibility.Visible;

            this._lbl_client_speed.Visibility = Visibility.Hidden;
            this._lbl_speed2.Visibility = Visibility.Hidden;
            this._prog_c2s.Visibility = Visibility.Hidden;
        }

        private void set_control_s2c_2nd()
        {
            this._lbl_server_speed.Visibility = Visibility.Visible;
            this._lbl_speed1.Visibility = Visibility.Visible;
            this._prog_s2c.Visibility = Visibility.Hidden;

            this._lbl_client_speed.Visibility = Visibility.Hidden;
            this._lbl_speed2.Visibility = Visibility.Hidden;
            this._prog_c2s.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Used for PFin, the only layout where both speed results are visible together.
        /// </summary>
        private void set_control_result()
        {
            this._lbl_server_speed.Visibility = Visibility.Visible;
            this._lbl_speed1.Visibility = Visibility.Visible;
            this._prog_s2c.Visibility = Visibility.Hidden;

            this._lbl_client_speed.Visibility = Visibility.Visible;
            this._lbl_speed2.Visibility = Visibility.Visible;
            this._prog_c2s.Visibility = Visibility.Hidden;
        }
        #endregion
    }
}

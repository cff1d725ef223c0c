/*
 * Runs the measuring page: on load it hooks the connection view model's change notifications,
 * starts the test when this computer is the client, and brings the server/client control into its
 * first layout. Each later notification is marshalled to the UI thread, where progress updates
 * refresh the message text, phase changes relayout the control and switch the footer, and the
 * finish phase navigates to the result page. Leaving the page unhooks the notifications.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Garnovo.IwbNetworkChecker.Define;
using Garnovo.IwbNetworkChecker.ViewModel;
using Garnovo.IwbNetworkChecker.Properties;
using System.Windows.Threading;

namespace Garnovo.IwbNetworkChecker.View
{
    /// <summary>
    /// P05Calculate.xaml の相互作用ロジック
    /// </summary>
    public partial class P05Calculate : Page
    {
        private static readonly Logger _logger = new Logger(typeof(P05Calculate).Name);

        public P05Calculate()
        {
            InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            _logger.Info("displayed Page05.");
            // Footerの設定
            Utils.ChangeFooterButton(PageType.Running1);
            // ViewModelの取得
            ConnectionViewModel vm = Utils.GetConnectionVM();
            // Subscribing before Start means that no notification raised after Start can be missed
            // by this page.
            vm.PropertyChanged += this.OnPropertyChanged;
            // 計算の開始 -> サーバの場合はC#側の過程で行われる。
            if (vm.StartRole == Role.Client) {
                // Only the Client role starts the test here; a Server-role page only listens.
                vm.Start();
            }

            // Runs before the two calls below, which read the control's StartRole and Status to
            // choose its layout and which bar to run.
            Utils.ForceSyncViewModelWithControl(this._ctrl_sandc);

            // 画面状態の設定
            this._ctrl_sandc.SetControlStatus();
            // アニメーションの開始,
            this._ctrl_sandc.StartAnimation();
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            ConnectionViewModel vm = Utils.GetConnectionVM();
            if (vm != null) {
                vm.PropertyChanged -= this.OnPropertyChanged;
            }
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // The view model is fetched again instead of using sender; when it is null the
            // notification is dropped.
            ConnectionViewModel vm = Utils.GetConnectionVM();
            if (vm == null) {
                return;
            }
            switch (args.PropertyName) {
            // プログレスバーの値が変更された場合は文字列を更新
            case ConnectionViewModel.PropName.SERVER_PROGRESS:
                _logger.Info("Updated Server Progress...:" + vm.ServerProgress);
                // Dispatcher.Invoke runs the update synchronously on the UI thread, so
                // notifications raised on another thread can still touch the controls. The total
                // counts both phases against twice ProgressMax: with ProgressMax 50, server
                // progress 50 and client progress 10, the message receives 60 and 100.
                Application.Current.Dispatcher.Invoke((Action)(() => {
                    this._main_message.Text = String.Format(StringTable.STR_LBL_05_001, vm.ServerProgress + vm.ClientProgress, vm.ProgressMax * 2);
                    Utils.ForceSyncViewModelWithControl(this._ctrl_sandc);
                }));
                break;
            case ConnectionViewModel.PropName.CLIENT_PROGRESS:
                _logger.Info("Updated Client Progress...:" + vm.ClientProgress);
                // Same update as for ServerProgress, so the message always shows the combined
                // count of both directions.
                Application.Current.Dispatcher.Invoke((Action)(() => {
                    this._main_message.Text = String.Format(StringTable.STR_LBL_05_001, vm.ServerProgress + vm.ClientProgress, vm.ProgressMax * 2);
                    Utils.ForceSyncViewModelWithControl(this._ctrl_sandc);
                }));
                break;
            // 進行状態が変更された場合
            case ConnectionViewModel.PropName.SESSION_PROGRESS:
                // Only P1st, P2nd and PFin are handled; P0th and any other value change nothing.
                switch (vm.SessionProgress) {
                case ProcessProgress.P1st:
                    Application.Current.Dispatcher.Invoke((Action)(() => {
                        _logger.Info("Update control for P1st...");
                        Utils.ForceSyncViewModelWithControl(this._ctrl_sandc);
                        // The footer shows Running1 in phase one and Running2 in phase two, while
                        // the control is relaid out and its bars restarted for the new phase.
                        Utils.ChangeFooterButton(PageType.Running1);
                        if (this._ctrl_sandc != null) {
                            this._ctrl_sandc.SetControlStatus();
                            this._ctrl_sandc.StartAnimation();
                        }
                    }));
                    break;
                case ProcessProgress.P2nd:
                    Application.Current.Dispatcher.Invoke((Action)(() => {
                        _logger.Info("Update control for P2nd...");
                        Utils.ForceSyncViewModelWithControl(this._ctrl_sandc);
                        Utils.ChangeFooterButton(PageType.Running2);
                        if (this._ctrl_sandc != null) {
                            this._ctrl_sandc.SetControlStatus();
                            this._ctrl_sandc.StartAnimation();
                        }
                    }));
                    break;
                case ProcessProgress.PFin:
                    Application.Current.Dispatcher.Invoke((Action)(() => {
                        _logger.Info("Update control for finish...");
                        Utils.ForceSyncViewModelWithControl(this._ctrl_sandc);
                        // On finish the control is synced once more, then the page moves on to the
                        // result page, which is constructed with null.
                        NavigationService.Navigate(new P06Result(null));
                    }));
                    break;
                default:
                    break;
                }
                break;
            default:
                break;
            }
        }
    }
}

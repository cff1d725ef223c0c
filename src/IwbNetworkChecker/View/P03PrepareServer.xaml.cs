/*
 * Code-behind for the page where this machine waits as the server. The constructor sets the shared
 * connection view model to the server role at the first progress step, with the first address from
 * Utils.GetIpAddress. On load the page subscribes to the view model's property changes, starts the
 * connection and arms a one-shot timeout timer. The first ServerProgress change cancels the timer,
 * unsubscribes and navigates to the calculation page. If the timer fires first, the page
 * unsubscribes, the connection is stopped as failed and an error dialog is shown. Whichever comes
 * first takes the timer, so the other one does nothing. Leaving the page unsubscribes it too.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using Garnovo.IwbNetworkChecker.Define;
using Garnovo.IwbNetworkChecker.ViewModel;

namespace Garnovo.IwbNetworkChecker.View {
    /// <summary>
    /// P03PrepareServer.xaml の相互作用ロジック
    /// </summary>
    public partial class P03PrepareServer : Page {
        private static readonly Logger _logger = new Logger(typeof(P03PrepareServer).Name);
        /// <summary>
        /// One-shot timeout timer; it is null once it has fired or been cancelled.
        /// </summary>
        private Timer _timeouter;

        public P03PrepareServer() {
            InitializeComponent();

            // set the value of ViewModel
            var vm = Utils.GetConnectionVM();
            if (vm != null) {
                vm.StartRole = Role.Server;
                vm.SessionProgress = ProcessProgress.P0th;
                vm.ServerAddress = Utils.GetIpAddress()[0];
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e) {
            _logger.Info("displayed Page03.");

            // change the footer
            Utils.ChangeFooterButton(PageType.ShowIpAddress);
            // disable IPAddress view of ServerClientControl
            _ctrl_sandc.DisableClientIPAddressView();
            _ctrl_sandc.SetControlStatus();

            var connvm = Utils.GetConnectionVM();

            if (connvm != null) {
                // subscribe the event of the changing value of message
                connvm.PropertyChanged += OnReceiveData;
                // start the connection
                connvm.Start();

                var cfg = new NccAppConfig();
                // prepare the timeout timer
                _timeouter = new Timer(
                    (o) => {
                        Application.Current.Dispatcher.Invoke(new Action(
                            () => {
                                // server progress came first: the connection goes on
                                var timer = Interlocked.Exchange(ref _timeouter, null);
                                if (timer == null) return;
                                timer.Dispose();
                                var connectionvm = Utils.GetConnectionVM();
                                connectionvm.PropertyChanged -= OnReceiveData;
                                connectionvm.Stop(JobStatus.Failed);
                                new IwbMessageBox(
                                    IwbMessageBox.ViewMode.Error,
                                    IwbMessageBox.ButtonMode.OK,
                                    Properties.StringTable.STR_LBL_10_201,
                                    Properties.StringTable.STR_LBL_10_300) {
                                    Owner = Application.Current.MainWindow
                                }.ShowDialog();
                            }
                        ));
                    },
                    null,
                    cfg.ServerTimeout * 1000,
                    -1
                );
            }
        }

        // The event handler while doing work
        private void OnReceiveData(object sender, System.ComponentModel.PropertyChangedEventArgs args) {
            var vm = Utils.GetConnectionVM();
            if (vm != null) {
                if (args.PropertyName == ConnectionViewModel.PropName.SERVER_PROGRESS) {
                    // dispose the timeout timer; null when the timeout came first
                    var timer = Interlocked.Exchange(ref _timeouter, null);
                    // unsubscribe the event of the changing value of message
                    vm.PropertyChanged -= OnReceiveData;
                    if (timer == null) return;
                    timer.Dispose();
                    // page transition
                    Application.Current.Dispatcher.Invoke(new Action(
                        () => {
                            NavigationService.Navigate(new P05Calculate());
                        }
                    ));
                }
            }
        }

        private void OnUnloaded(object sender, RoutedEventArgs e) {
            var vm = Utils.GetConnectionVM();
            if (vm != null) {
                vm.PropertyChanged -= OnReceiveData;
            }
        }
    }
}

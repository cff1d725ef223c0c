/*
 * The first wizard page. On load it logs, switches the footer to the Information layout and hooks
 * the Next button from Utils. A click on Next unhooks the handler and navigates to P02Select.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Garnovo.IwbNetworkChecker.View
{
    /// <summary>
    /// P01Start.xaml の相互作用ロジック
    /// </summary>
    public partial class P01Start : Page
    {
        private static readonly Logger _logger = new Logger(typeof(P01Start).Name);

        public P01Start() {
            InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e) {
            _logger.Info("displayed Page01.");
            Utils.ChangeFooterButton(Define.PageType.Information);
            Utils.GetNextButton().Click += OnNextButton;
        }

        private void OnNextButton(object sender, RoutedEventArgs e) {
            // The handler is removed before navigating, so later Next clicks no longer run this
            // page's navigation.
            Utils.GetNextButton().Click -= OnNextButton;
            this.NavigationService.Navigate(new P02Select());
        }
    }
}

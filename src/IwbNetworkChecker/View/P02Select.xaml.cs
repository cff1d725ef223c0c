/*
 * Site-selection page where the user picks the server or client role. When loaded, it logs and
 * sets the footer to the SelectSite state, which hides the next button and moves progress to
 * Select. Each button then navigates to the matching preparation page.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Garnovo.IwbNetworkChecker.Define;

namespace Garnovo.IwbNetworkChecker.View
{
    /// <summary>
    /// P02Select.xaml の相互作用ロジック
    /// </summary>
    public partial class P02Select : Page
    {
        private static readonly Logger _logger = new Logger(typeof(P02Select).Name);
        public P02Select()
        {
            InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            _logger.Info("displayed Page02.");
            Utils.ChangeFooterButton(PageType.SelectSite);
        }

        private void OnServerButton(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new P03PrepareServer());
        }

        private void OnClientButton(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new P04PrepareClient());
        }
    }
}

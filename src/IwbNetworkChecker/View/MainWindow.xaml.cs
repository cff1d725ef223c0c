/*
 * Code-behind for the main navigation window; the exit button's click handler just closes it.
 */
using System.Windows;
using System.Windows.Navigation;

namespace Garnovo.IwbNetworkChecker.View
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : NavigationWindow
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        private void OnExitButton(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}

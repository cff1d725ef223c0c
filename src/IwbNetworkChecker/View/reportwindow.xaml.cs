/*
 * A window that shows result text and closes from its button. Up and Down keys scroll the
 * ScrollViewer that raised the key event by one page, using its UI Automation scroll pattern.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Garnovo.IwbNetworkChecker.View {
    /// <summary>
    /// ReportWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ReportWindow : Window {
        public string ResultText {
            // Write-only; the text goes straight into the message box.
            set { this._box_message.Text = value; }
        }

        public ReportWindow() {
            InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e) {
        }

        private void OnCloseButtonClicked(Object sender, RoutedEventArgs e) {
            this.Close();
        }

        /// <summary>
        /// The sender is assumed to be a ScrollViewer. If it isn't, the peer lookup gets null and
        /// throws.
        /// </summary>
        private void OnKeyDown(object sender, KeyEventArgs e) {
            if (e.Key == Key.Down) {
                // Any failure, such as a sender that isn't a ScrollViewer, no scroll pattern, or
                // content that can't scroll, is swallowed, and the key press does nothing.
                try {
                System.Windows.Automation.Peers.AutomationPeer peer =
                    System.Windows.Automation.Peers.UIElementAutomationPeer.CreatePeerForElement(sender as ScrollViewer);
                System.Windows.Automation.Provider.IScrollProvider scrollInterface =
                    peer.GetPattern(System.Windows.Automation.Peers.PatternInterface.Scroll)
                    as System.Windows.Automation.Provider.IScrollProvider;
                // NoAmount horizontally and LargeIncrement vertically scrolls down one page.
                scrollInterface.Scroll(System.Windows.Automation.ScrollAmount.NoAmount, System.Windows.Automation.ScrollAmount.LargeIncrement);
                } catch (Exception) { }
            } else if (e.Key == Key.Up) {
                try {
                System.Windows.Automation.Peers.AutomationPeer peer =
                    System.Windows.Automation.Peers.UIElementAutomationPeer.CreatePeerForElement(sender as ScrollViewer);
                System.Windows.Automation.Provider.IScrollProvider scrollInterface =
                    peer.GetPattern(System.Windows.Automation.Peers.PatternInterface.Scroll)
                    as System.Windows.Automation.Provider.IScrollProvider;
                // The mirror of the Down case: LargeDecrement scrolls up one page.
                scrollInterface.Scroll(System.Windows.Automation.ScrollAmount.NoAmount, System.Windows.Automation.ScrollAmount.LargeDecrement);
                } catch (Exception) { }
            }

        }
    }
}

/*
 * Code-behind for a layout-only control holding a status board and five labels; it adds no
 * behaviour.
 */
using System.Windows;
using System.Windows.Controls;

namespace Garnovo.IwbNetworkChecker.Control
{
    /// <summary>
    /// Interaction logic for ProgressBoard.xaml
    /// </summary>
    public partial class ProgressBoard : UserControl
    {
        public ProgressBoard()
        {
            InitializeComponent();
        }
    }
}

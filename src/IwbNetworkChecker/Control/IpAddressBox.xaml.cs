/*
 * User control that returns its text as an IPv4 address, or null when the text is not one.
 */
using System.Net;
using System.Net.Sockets;
using System.Windows.Controls;

namespace Garnovo.IwbNetworkChecker.Control
{
    /// <summary>
    /// IPv4 アドレス入力ボックス
    /// </summary>
    public partial class IpAddressBox : UserControl
    {
        public IpAddressBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 入力された IPv4 アドレス（不正なら null）
        /// </summary>
        public IPAddress IpAddress
        {
            get
            {
                IPAddress address;
                string text = this._txt_address.Text.Trim();
                // The four-part check matters because IPAddress.TryParse also accepts shorter
                // forms, such as "10.1" for 10.0.0.1. The address-family check rejects IPv6 text.
                if (text.Split('.').Length == 4 && IPAddress.TryParse(text, out address)
                    && address.AddressFamily == AddressFamily.InterNetwork) {
                    return address;
                }
                return null;
            }
            set { this._txt_address.Text = (value == null) ? "" : value.ToString(); }
        }

        public bool IsValid
        {
            get { return this.IpAddress != null; }
        }
    }
}

/*
 * Static helpers for the checker's WPF window: finding named controls, switching the footer
 * buttons and progress board for each page, copying the connection view model into a
 * ServerClientControl, listing local addresses and formatting numbers with k/M suffixes. Every
 * control lookup goes through FindControl, which searches only the direct visual children of the
 * main window, or of the page presenter for the progress board. Those lookups therefore depend on
 * the window's visual tree already being built. Address listing uses DNS first and parses ipconfig
 * output only when the DNS lookup throws. The only shared state read here is Application.Current
 * and its "Locator" resource.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Garnovo.IwbNetworkChecker.ViewModel;
using Garnovo.IwbNetworkChecker.Control;
using Garnovo.IwbNetworkChecker.Define;
using Garnovo.IwbNetworkChecker.Properties;
using System.Net;
using System.Linq;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace Garnovo.IwbNetworkChecker
{
    public static class Utils
    {
        /// <summary>
        /// Decimal (SI) factors, not 1024-based; both ConvertUnitToString overloads use them as
        /// thresholds and as divisors.
        /// </summary>
        public const double MEGA = 1000000;
        public const double KILO = 1000;
        #region getter
        /// <summary>
        /// Returns the view model held by the application-level "Locator" resource, or null when
        /// there is no current application or that resource is not a ViewModelLocator.
        /// </summary>
        internal static ConnectionViewModel GetConnectionVM()
        {
            if (Application.Current != null)
            {
                ViewModelLocator rsrc = Application.Current.Resources["Locator"] as ViewModelLocator;
                if (rsrc != null)
                {
                    return rsrc.ViewModel;
                }
            }
            return null;
        }
        /// <summary>
        /// Adjusts the shared footer and progress board for the page being shown. The next button
        /// and the progress board are used without null checks, so both must be findable in the
        /// window. Only the Result case makes the report buttons visible, and nothing here hides
        /// them again.
        /// </summary>
        public static void ChangeFooterButton(PageType type)
        {
            Button next = GetNextButton();
            ProgressBoard prgs = GetProgressBoard();
            // The next button starts hidden so that only the Information and InputIpAddress pages
            // show it; every other case leaves it hidden.
            next.Visibility = System.Windows.Visibility.Hidden;
            switch (type)
            {
                // Information leaves the progress board status unchanged and only relabels the
                // next button.
                case PageType.Information:
                    next.Visibility = System.Windows.Visibility.Visible;
                    next.Content = StringTable.STR_BTN_00_002;
                    break;
                case PageType.SelectSite:
                    prgs._board.Status = (uint)Progress.Select;
                    break;
                case PageType.InputIpAddress:
                    prgs._board.Status = (uint)Progress.Prepare;
                    next.Visibility = System.Windows.Visibility.Visible;
                    next.Content = StringTable.STR_BTN_04_001;
                    break;
                // ShowIpAddress uses the same Prepare stage as InputIpAddress but has no next
                // button.
                case PageType.ShowIpAddress:
                    prgs._board.Status = (uint)Progress.Prepare;
                    break;
                case PageType.Running1:
                    prgs._board.Status = (uint)Progress.Session;
                    break;
                case PageType.Running2:
                    prgs._board.Status = (uint)Progress.MeasureBand;
                    break;
                case PageType.Result:
                    prgs._board.Status = (uint)Progress.Result;
                    Button disp_btn = GetDispReportButton();
                    if (disp_btn != null)
                    {
                        disp_btn.Visibility = System.Windows.Visibility.Visible;
                    }
                    Button save_btn =  GetSaveReportButton();
                    if (save_btn != null)
                    {
                        save_btn.Visibility = System.Windows.Visibility.Visible;
                    }
                    break;
            }
        }
        /// <summary>
        /// Pushes the current session state from the view model into the control. It does nothing
        /// when either the view model or the control is null. Both progress bars share the single
        /// ProgressMax value.
        /// </summary>
        public static void ForceSyncViewModelWithControl(ServerClientControl ctrl)
        {
            ConnectionViewModel con = GetConnectionVM();
            if (con != null && ctrl != null)
            {
                ctrl.StartRole = con.StartRole;
                ctrl.Status = con.SessionProgress;
                ctrl.ServerAddress = con.ServerAddress;
                ctrl.ClientAddress = con.ClientAddress;
                if (con.StartRole == Role.Server)
                {
                    ctrl.ServerProgress = con.ServerProgress;
                    ctrl.ServerProgressMax = con.ProgressMax;
                    ctrl.ServerSpeed = con.ServerSpeed;
                    ctrl.ClientProgress = con.ClientProgress;
                    ctrl.ClientProgressMax = con.ProgressMax;
                    ctrl.ClientSpeed = con.ClientSpeed;
                }
                else
                {
                    ctrl.ServerProgress = con.ClientProgress;
                    ctrl.ServerProgressMax = con.ProgressMax;
                    ctrl.ServerSpeed = con.ClientSpeed;
                    ctrl.ClientProgress = con.ServerProgress;
                    ctrl.ClientProgressMax = con.ProgressMax;
                    ctrl.ClientSpeed = con.ServerSpeed;
                }
            }
        }
        /// <summary>
        /// Looks only at the immediate visual children of root and asks each one to resolve the
        /// name in its own name scope. It returns the first match of type T, or null when no child
        /// resolves the name to a T; a name bound to some other type is skipped.
        /// </summary>
        public static T FindControl<T>(DependencyObject root, string name) where T : DependencyObject
        {
            T find = null;
            int child_count = VisualTreeHelper.GetChildrenCount(root);
            for (int i = 0; i < child_count; i++)
            {
                object obj = VisualTreeHelper.GetChild(root, i);
                if (obj != null && obj is FrameworkElement)
                {
                    // FindName searches the child's name scope, so a control named inside a nested
                    // template or page may not be visible from here.
                    object obj2 = (obj as FrameworkElement).FindName(name);
                    if (obj2 != null && obj2 is T)
                    {
                        find = obj2 as T;
                        break;
                    }
                }
            }
            return find;
        }
        public static Button GetCloseButton()
        {
            return FindControl<Button>(Application.Current.MainWindow, "_exit_btn");
        }
        public static Button GetNextButton()
        {
            return FindControl<Button>(Application.Current.MainWindow, "_next_btn");
        }
        public static Button GetSaveReportButton()
        {
            return FindControl<Button>(Application.Current.MainWindow, "_save_report_btn");
        }
        public static Button GetDispReportButton()
        {
            return FindControl<Button>(Application.Current.MainWindow, "_disp_report_btn");
        }
        public static ContentPresenter GetPage()
        {
            return FindControl<ContentPresenter>(Application.Current.MainWindow, "_content_presenter");
        }
        public static ProgressBoard GetProgressBoard()
        {
            // The progress board is looked up under the content presenter rather than the main
            // window, so it is found only while a page that declares it is loaded.
            return FindControl<ProgressBoard>(GetPage(), "_progress_board");
        }
        #endregion

        /// <summary>
        /// IPアドレス取得
        /// </summary>
        /// <returns>IPアドレスの配列</returns>
        public static IPAddress[] GetIpAddress()
        {
            // Any exception from the DNS lookup leaves hostEntry null, which switches to the
            // ipconfig-based path below.
            IPHostEntry hostEntry = null;
            try
            {
                hostEntry = Dns.GetHostEntry("");
            }
            catch (Exception)
            {
                hostEntry = null;
            }

            if (hostEntry == null)
            {
                // IPアドレス取得失敗時、ipconfigを利用する
                return GetIpAddressWithCommand();
            }

            List<IPAddress> list = new List<IPAddress>();
            for (int i = 0; i < hostEntry.AddressList.Length; i++)
            {
                IPAddress ip = hostEntry.AddressList[i];
                // Drops only entries whose family name is InterNetworkV6 and keeps IPv4 and any
                // other family. If DNS succeeds but returns only IPv6 addresses, the result is an
                // empty array and there is no ipconfig fallback.
                if (ip.AddressFamily.ToString().ToUpper().CompareTo("INTERNETWORKV6") != 0)
                {
                    list.Add(ip);
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// IPアドレス取得（ipconfigを利用）
        /// </summary>
        /// <returns>IPアドレスの配列</returns>
        public static IPAddress[] GetIpAddressWithCommand()
        {
            string result;
            ProcessStartInfo si = new ProcessStartInfo();
            si.FileName = "ipconfig.exe";
            si.Arguments = "";
            si.RedirectStandardInput = false;
            si.RedirectStandardOutput = true;
            si.UseShellExecute = false;
            si.CreateNoWindow = true;
            using Process p = Process.Start(si);
            // All standard output is read before WaitForExit; waiting first could block if the
            // child fills the redirected output buffer.
            result = p.StandardOutput.ReadToEnd();
            p.WaitForExit();

            List<IPAddress> list = new List<IPAddress>();
            MatchCollection mc = Regex.Matches(result, @"IPv4[^\d]+((\d|[01]?\d\d|2[0-4]\d|25[0-5])\.(\d|[01]?\d\d|2[0-4]\d|25[0-5])\.(\d|[01]?\d\d|2[0-4]\d|25[0-5])\.(\d|[01]?\d\d|2[0-4]\d|25[0-5]))\r");
            foreach (Match m in mc)
            {
                IPAddress ip;
                if (IPAddress.TryParse(m.Groups[1].Value, out ip))
                {
                    list.Add(ip);
                }
            }
            return list.ToArray();
        }
        /// <summary>
        /// double形式の速度を文字列にする
        /// </summary>
        /// <param name="target">速度（double）</param>
        /// <returns>速度（string）</returns>
        public static String ConvertUnitToString(double target, bool prefix_flag = true)
        {
            string speed;
            if (double.IsNaN(target))
            {
                speed = "0.0";
            }
            else if (target > (Utils.MEGA))
            {
                speed = (target / MEGA).ToString("0.0");
                if (prefix_flag)
                {
                    speed += "M";
                }
            }
            else if (target > (Utils.KILO))
            {
                speed = (target / KILO).ToString("0.0");
                if (prefix_flag)
                {
                    speed += "k";
                }
            }
            else
            {
                // Values at or below KILO are not scaled, including negative values; for example,
                // -5000 gives "-5000.0".
                speed = target.ToString("0.0");
            }
            return speed;
        }
        /// <summary>
        /// int形式のデータを文字列にする
        /// </summary>
        /// <param name="target">データ（int）</param>
        /// <returns>データ（string）</returns>
        public static String ConvertUnitToString(int target)
        {
            string data;
            if (target > (Utils.MEGA))
            {
                // MEGA is a double, so the division is not integer division. The format rounds the
                // quotient to a whole number and emits "M" as a literal character.
                data = (target / MEGA).ToString("0M");
            }
            else if (target > (Utils.KILO))
            {
                data = (target / KILO).ToString("0k");
            }
            else
            {
                data = target.ToString("0");
            }
            return data;
        }
        /// <summary>
        /// Maps a result grade to its display text; any status not listed falls through and yields
        /// an empty string.
        /// </summary>
        public static string GetResultMessage(ResultStatus stat)
        {
            string msg = "";
            switch (stat)
            {
                case ResultStatus.Fine:
                    msg = StringTable.STR_LBL_06_010;
                    break;
                case ResultStatus.Good:
                    msg = StringTable.STR_LBL_06_011;
                    break;
                case ResultStatus.Soso:
                    msg = StringTable.STR_LBL_06_012;
                    break;
                case ResultStatus.Bad:
                    msg = StringTable.STR_LBL_06_013;
                    break;
            }
            return msg;
        }
    }
}

/*
 * Shows the final result page of the network check and builds a diagnostic report from it. When
 * the page loads it updates the footer, refreshes the shared control, shows an icon and message
 * for the connection result, and subscribes the footer's save and display report buttons;
 * unloading removes those subscriptions. Saving asks for a file name and writes the result summary
 * and detail, a temporary log file, netstat output and the process list into one UTF-8 file.
 * Displaying puts only the result text into a modal report window.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using Garnovo.IwbNetworkChecker.Control;
using Garnovo.IwbNetworkChecker.Define;
using Garnovo.IwbNetworkChecker.ViewModel;
using Garnovo.IwbNetworkChecker.Properties;

namespace Garnovo.IwbNetworkChecker.View
{
    public partial class P06Result : Page
    {
        private static readonly Logger _logger = new Logger(typeof(P06Result).Name);

        /// <summary>
        /// The suggested file name is this header, then the current time formatted with
        /// _FNAME_BODY, then this extension, which also serves as the dialog's default extension
        /// and filter.
        /// </summary>
        private const string _FNAME_HEADER = "iwb-networkcheck-";
        private const string _FNAME_FOOTER = ".log";
        private const string _FNAME_BODY = "yyyyMMdd-HHmmss";
        private const string _CHAR_ENCODE = "UTF-8";
        /// <summary>
        /// Empty until the first save; afterwards it holds the folder of the last chosen file, so
        /// the next dialog opens there.
        /// </summary>
        private string _save_folder = "";
        /// <summary>
        /// Either a non-empty dictionary or null, never an empty one; it is handed to
        /// Report.GetSummary for every report.
        /// </summary>
        private Dictionary<int, bool> _results;
        /// <summary>
        /// Log file whose contents are copied into the saved report, located in the folder named by
        /// the TEMP environment variable.
        /// </summary>
        private String _log_filename = Environment.GetEnvironmentVariable("TEMP") + @"\iwb_networkchecker.log";

        // NETSTAT PATH
        private static readonly string NETSTAT_PATH = @"C:\Windows\System32\NETSTAT.EXE";
        // NETSTAT ARGS
        private static readonly string NETSTAT_ARGS = "-nao";
        // TASKLIST PATH
        private static readonly string TASKLIST_PATH = @"C:\Windows\System32\tasklist.exe";

        /// <summary>
        /// An empty dictionary is stored as null, so later code only has to tell null apart from a
        /// filled dictionary.
        /// </summary>
        public P06Result(Dictionary<int, bool> results = null)
        {
            if (results != null && 0 < results.Count)
            {
                _results = results;
            }
            else
            {
                _results = null;
            }
            InitializeComponent();
        }

        /// <summary>
        /// The handlers are subscribed on every load; OnUnloaded removes them, otherwise a second
        /// load would make one click run each handler twice.
        /// </summary>
        private void OnLoaded(Object sender, RoutedEventArgs e)
        {
            _logger.Info("displayed Page06");
            Utils.ChangeFooterButton(PageType.Result);
            Utils.ForceSyncViewModelWithControl(_sc_control);
            _sc_control.SetControlStatus();
            set_control_for_result();
            Button save = Utils.GetSaveReportButton();
            if (save != null)
            {
                save.Click += OnSaveReport;
            }
            Button disp = Utils.GetDispReportButton();
            if (disp != null)
            {
                disp.Click += OnDispReport;
            }
        }

        private void OnUnloaded(Object sender, RoutedEventArgs e)
        {
            Button save = Utils.GetSaveReportButton();
            if (save != null)
            {
                save.Click -= OnSaveReport;
            }
            Button disp = Utils.GetDispReportButton();
            if (disp != null)
            {
                disp.Click -= OnDispReport;
            }
        }

        // set display control
        private void set_control_for_result()
        {
            // The result grade drives both the icon and the message text below it.
            ConnectionViewModel result = Utils.GetConnectionVM();
            _img_result.Source = get_icon_for_result(result.GetResult());
            _lbl_result.Text = Utils.GetResultMessage(result.GetResult());
        }

        private void OnSaveReport(object sender, RoutedEventArgs e)
        {
            // Falls back to the user's Documents folder when no folder is remembered yet or the
            // remembered one has since been removed.
            if (_save_folder.Length <= 0 || !Directory.Exists(_save_folder))
            {
                _save_folder = Environment.ExpandEnvironmentVariables(@"%USERPROFILE%\Documents\");
            }
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.DefaultExt = _FNAME_FOOTER;
            sfd.Filter = "log file(" + _FNAME_FOOTER + ")|*" + _FNAME_FOOTER;
            sfd.FileName = _FNAME_HEADER + DateTime.Now.ToString(_FNAME_BODY) + _FNAME_FOOTER;
            sfd.InitialDirectory = _save_folder;
            sfd.OverwritePrompt = true;
            // ShowDialog returns a nullable bool, so a cancelled or closed dialog skips the whole
            // save.
            if (sfd.ShowDialog() == true)
            {
                string filename = sfd.FileName;
                try
                {
                    // Passing false overwrites an existing file; the dialog has already asked the
                    // user to confirm that.
                    using (StreamWriter sw = new StreamWriter(filename, false, Encoding.GetEncoding(_CHAR_ENCODE)))
                    {
                        sw.Write(get_result_string());
                        sw.WriteLine("*** Logger ***");
                        sw.Write(get_log_string());
                        // Each section gets two blank lines after it, so the next header always
                        // starts on a fresh line whatever the captured output ended with.
                        sw.WriteLine("");
                        sw.WriteLine("");
                        sw.WriteLine("*** Netstat ***");
                        sw.Write(get_netstat_string());
                        sw.WriteLine("");
                        sw.WriteLine("");
                        sw.WriteLine("*** Process ***");
                        sw.Write(get_tasklist_string());
                        sw.Close();
                    }
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    IwbMessageBox msg = new IwbMessageBox(
                        view_mode: IwbMessageBox.ViewMode.Error,
                        button_mode: IwbMessageBox.ButtonMode.OK,
                        title: StringTable.STR_LBL_10_905,
                        message: ex.Message);
                    msg.Owner = Application.Current.MainWindow;
                    msg.ShowDialog();
                }
                // Runs after the catch, so the folder is remembered even when writing the file
                // failed.
                _save_folder = System.IO.Path.GetDirectoryName(filename);
            }
        }

        private void OnDispReport(object sender, RoutedEventArgs e)
        {
            ReportWindow report = new ReportWindow();
            report.Owner = Application.Current.MainWindow;
            report.ResultText = get_result_string();
            report.ShowDialog();
        }

        /// <summary>
        /// Builds a relative resource URI inside the application's Images folder, with one image
        /// per grade.
        /// </summary>
        private BitmapImage get_icon_for_result(ResultStatus stat)
        {
            string path = @"/IwbNetworkChecker;component/Images/";
            switch (stat)
            {
                case ResultStatus.Fine:
                    path = path + @"img_061.png";
                    break;
                case ResultStatus.Good:
                    path = path + @"img_062.png";
                    break;
                case ResultStatus.Soso:
                    path = path + @"img_063.png";
                    break;
                case ResultStatus.Bad:
                    path = path + @"img_064.png";
                    break;
                default:
                    break;
            }
            return new BitmapImage(new Uri(path, UriKind.Relative));
        }

        /// <summary>
        /// Both the saved file and the report window get their result text from here, from a new
        /// Report built on each call: the summary for _results followed by the detail.
        /// </summary>
        private String get_result_string()
        {
            Report report = new Report();
            StringBuilder sb = new StringBuilder();
            sb.Append(report.GetSummary(_results));
            sb.Append(report.GetDetail());
            return sb.ToString();
        }

        private string get_log_string()
        {
            string ret = string.Empty;
            if (File.Exists(_log_filename))
            {
                // FileShare.ReadWrite lets the open succeed while another handle still has the
                // file open for writing; a missing file gives an empty string.
                FileStream stream = new FileStream(_log_filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                StreamReader reader = new StreamReader(stream, Encoding.GetEncoding(_CHAR_ENCODE));
                ret = reader.ReadToEnd();
                reader.Close();
            }
            return ret;
        }

        /// <summary>
        /// Runs netstat with numeric addresses, all connections and owning process ids, without a
        /// window; ReadToEnd blocks until the process closes its output.
        /// </summary>
        private string get_netstat_string()
        {
            using Process process = new Process();
            process.StartInfo.FileName = NETSTAT_PATH;
            process.StartInfo.Arguments = NETSTAT_ARGS;
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.ErrorDialog = false;
            process.Start();
            return process.StandardOutput.ReadToEnd();
        }

        /// <summary>
        /// Same setup as get_netstat_string, running tasklist with no arguments to capture the
        /// running process list.
        /// </summary>
        private String get_tasklist_string()
        {
            using Process process = new Process();
            process.StartInfo.FileName = TASKLIST_PATH;
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.ErrorDialog = false;
            process.Start();
            return process.StandardOutput.ReadToEnd();
        }
    }
}

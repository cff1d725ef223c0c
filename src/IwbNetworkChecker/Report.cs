/*
 * Collects log lines for three separate streams (download, upload and server) and builds the
 * summary and detail texts from the connection view model. The buffers and cached report strings
 * are static, so every Report instance writes to and reads the same shared text. Each stream
 * switches between a StringBuilder that gathers new lines and a cached string. Reading a report
 * snapshots the builder into the string and clears it, and the next write folds the cached text
 * back into the builder first.
 */
using System.Text;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;

namespace Garnovo.IwbNetworkChecker
{
    using Define;
    using ViewModel;
    using Properties;
    
    /// <summary>
    /// 動作記録管理クラス
    /// </summary>
    internal class Report
    {
        #region Field

        // 専用ロガー
        static readonly Logger _logger = new Logger(typeof(Report).Name);

        // ダウンロード系報告本文用バッファ
        static StringBuilder _down_body_buf = new StringBuilder();

        // ダウンロード系報告書
        static string _down_report = null;

        // アップロード系報告本文用バッファ
        static StringBuilder _up_body_buf = new StringBuilder();

        // アップロード系報告書
        static string _up_report = null;

        // サーバ系報告本文用バッファ
        static StringBuilder _server_buf = new StringBuilder();

        // サーバ系報告書
        static string _server_report = null;

        #endregion

        #region Method

        /// <summary>
        /// ダウンロード要求を受け付けた際に記録を行う。
        /// </summary>
        /// <param name="kind">種別</param>
        /// <param name="size">サイズ</param>
        /// <param name="speed">通信速度</param>
        public void DownloadRequested(string kind, int size, double speed)
        {
            // Writes one line of the form "kind : size byte : speed bps" to the download stream.
            // Utils.ConvertUnitToString formats both numbers, and the speed call passes true.
            add_down_report(string.Format("{0} : {1} : {2}", kind,
                                            Utils.ConvertUnitToString(size) + " byte",
                                            Utils.ConvertUnitToString(speed, true) + " bps"));
        }

        /// <summary>
        /// アップロード要求を受け付けた際に記録を行う。
        /// </summary>
        /// <param name="kind">種別</param>
        /// <param name="size">サイズ</param>
        /// <param name="speed">通信速度</param>
        public void UploadRequested(string kind, int size, double speed)
        {
            add_up_report(string.Format("{0} : {1} : {2}", kind,
                                            Utils.ConvertUnitToString(size) + " byte",
                                            Utils.ConvertUnitToString(speed, true) + " bps"));
        }
        
        /// <summary>
        /// サーバ受信要求を受け付けた際に記録を行う。
        /// </summary>
        /// <param name="kind">種別</param>
        /// <param name="size">サイズ</param>
        public void ReceiveRequest(string kind, int size)
        {
            // Server-stream lines can only be read through GetServerReport, because GetDetail
            // leaves them out.
            add_server_report(
                string.Format("receive request : {0} : {1}", kind, Utils.ConvertUnitToString(size) + " byte"));
        }

        /// <summary>
        /// サマリ情報を取得する。
        /// </summary>
        /// <param name="results">クライアント側のポート接続結果。省略時は相手側をポートチェックを参照する。</param>
        /// <returns>サマリ情報</returns>
        public string GetSummary(Dictionary<int, bool> results = null)
        {
            // サーバ・クライアントIPアドレス
            IPAddress server_addr, client_addr;
            var model = Utils.GetConnectionVM();
            // The address mapping depends on which role this side started in.
            if (model.StartRole == Role.Server)
            {
                server_addr = model.ServerAddress;
                client_addr = model.ClientAddress;
            }
            else
            {
                // When this side did not start as server, the view model's address fields are
                // swapped: ClientAddress is printed under the server heading and ServerAddress
                // under the client heading.
                server_addr = model.ClientAddress; 
                client_addr = model.ServerAddress;
            }

            // 疎通確認結果
            string conn_result = Utils.GetResultMessage(model.GetResult());

            // 通信速度
            string speed = Utils.ConvertUnitToString((model.ServerSpeed + model.ClientSpeed) / 2.0, true);

            // ポート接続確認結果(0:InfoHttp, 1:InfoTcp, 2:SendImg, 3:RecvImg, 4:PcCtrl)
            bool[] server_ports, client_ports;
            // There are three sources for the port results. In the server role the model's own
            // results are used. Otherwise a passed dictionary supplies the server column. Failing
            // both, the model's results are swapped in the same way as the addresses.
            if (model.StartRole == Role.Server)
            {
                server_ports = model.GetServerPortResult();
                client_ports = model.GetClientPortResult();
            }
            else if (results != null)
            {
                // The values are taken in the dictionary's enumeration order and are read by
                // position 0 to 4 in disp_port_check. A dictionary with fewer than five entries
                // makes that indexing throw IndexOutOfRangeException.
                server_ports = results.Values.ToArray();
                // A new bool[5] is all false, so every client port is printed with the failure
                // label and its Boundport text.
                client_ports = new bool[5];
            }
            else
            {
                server_ports = model.GetClientPortResult();
                client_ports = model.GetServerPortResult();
            }

            // The layout is a header line, then address, result and speed blocks each followed by
            // blank lines, then the two port blocks.
            StringBuilder buf = new StringBuilder();

            buf.Append("===== ").Append(StringTable.STR_LBL_07_101).Append(" ======================================").AppendLine();
            buf.Append("*** ").Append(StringTable.STR_LBL_07_102).Append(" ***").AppendLine().Append(server_addr).AppendLine().AppendLine();
            buf.Append("*** ").Append(StringTable.STR_LBL_07_103).Append(" ***").AppendLine().Append(client_addr).AppendLine().AppendLine();
            buf.Append("*** ").Append(StringTable.STR_LBL_07_104).Append(" ***").AppendLine().Append(conn_result).AppendLine().AppendLine();
            // The speed is the mean of both sides, computed before unit formatting. For example,
            // 8,000,000 and 4,000,000 give 6,000,000.
            buf.Append("*** ").Append(StringTable.STR_LBL_07_105).Append(" ***").AppendLine().Append(speed).Append(" bps").AppendLine().AppendLine().AppendLine();

            // The server column is printed first and the client column second. Both share the same
            // heading and differ only in the suffix label.
            disp_port_check(buf, StringTable.STR_LBL_07_106 + " : (" + StringTable.STR_LBL_07_107 + ")", server_ports);
            disp_port_check(buf, StringTable.STR_LBL_07_106 + " : (" + StringTable.STR_LBL_07_108 + ")", client_ports);

            return buf.ToString();
        }

        /// <summary>
        /// ポート確認情報をサマリに追記する。
        /// </summary>
        /// <param name="buf">サマリ情報格納用バッファ</param>
        /// <param name="title">見出し行</param>
        /// <param name="port">ポート確認情報</param>
        private void disp_port_check(StringBuilder buf, string title, bool[] port)
        {
            // The port array must hold at least five entries. The port numbers printed are
            // literals and are not read from NccAppConfig, so changing the configured ports does
            // not change these labels.
            buf.Append("*** ").Append(title).Append(" ***").AppendLine();
            // A success entry shows only the success label. A failure entry adds the failure label
            // and the Boundport text for that port.
            buf.Append("80    : ").Append(port[0] ? StringTable.STR_LBL_07_001 : StringTable.STR_LBL_07_002).Append(port[0] ? "" : "    : " + Boundport.bounderror80server  ).AppendLine();
            buf.Append("50000 : ").Append(port[1] ? StringTable.STR_LBL_07_001 : StringTable.STR_LBL_07_002).Append(port[1] ? "" : "    : " + Boundport.bounderror50000server).AppendLine();
            buf.Append("50001 : ").Append(port[2] ? StringTable.STR_LBL_07_001 : StringTable.STR_LBL_07_002).Append(port[2] ? "" : "    : " + Boundport.bounderror50001server).AppendLine();
            buf.Append("50002 : ").Append(port[3] ? StringTable.STR_LBL_07_001 : StringTable.STR_LBL_07_002).Append(port[3] ? "" : "    : " + Boundport.bounderror50002server).AppendLine();
            buf.Append("61616 : ").Append(port[4] ? StringTable.STR_LBL_07_001 : StringTable.STR_LBL_07_002).Append(port[4] ? "" : "    : " + Boundport.bounderror61616server ).AppendLine();
            buf.AppendLine();
        }

        /// <summary>
        /// 詳細情報を取得する。
        /// </summary>
        /// <returns>詳細情報</returns>
        public string GetDetail()
        {
            StringBuilder buf = new StringBuilder();

            // Calling GetDetail snapshots the download and upload buffers, exactly as calling
            // GetDownloadReport and GetUploadReport directly would.
            buf.Append("===== ").Append(StringTable.STR_LBL_07_200).Append(" ======================================").AppendLine();
            buf.Append("*** ").Append(StringTable.STR_LBL_07_201).Append(" ***").AppendLine().Append(GetDownloadReport()).AppendLine().AppendLine();
            buf.Append("*** ").Append(StringTable.STR_LBL_07_202).Append(" ***").AppendLine().Append(GetUploadReport()).AppendLine().AppendLine();
            
            return buf.ToString();
        }

        /// <summary>
        /// ダウンロード系報告書を取得する。
        /// </summary>
        /// <returns>ダウンロード系報告書</returns>
        public string GetDownloadReport()
        {
            return get_report(ref _down_body_buf, ref _down_report);
        }

        /// <summary>
        /// アップロード系報告書を取得する。
        /// </summary>
        /// <returns>アップロード系報告書</returns>
        public string GetUploadReport()
        {
            return get_report(ref _up_body_buf, ref _up_report);
        }

        /// <summary>
        /// サーバ系報告書を取得する。
        /// </summary>
        /// <returns>サーバ系報告書</returns>
        public string GetServerReport()
        {
            return get_report(ref _server_buf, ref _server_report);
        }

        /// <summary>
        /// 報告書を取得する。
        /// </summary>
        /// <param name="buf">報告書情報格納用バッファ</param>
        /// <param name="report">報告書情報</param>
        /// <returns>報告書</returns>
        private string get_report(ref StringBuilder buf, ref string report)
        {
            // The first read after any write turns the builder into the cached string and empties
            // the builder. Later reads return that same string until the next add_report call. The
            // ref parameters let one helper work on whichever static pair is passed.
            if (report == null)
            {
                report = buf.ToString();
                buf.Clear();
            }

            return report;
        }

        /// <summary>
        /// 報告書にダウンロードに関する情報を追加する。
        /// </summary>
        /// <param name="rep">報告書情報</param>
        private void add_down_report(string rep)
        {
            add_report(ref _down_body_buf, ref _down_report, rep);
        }

        /// <summary>
        /// 報告書にアップロードに関する情報を追加する。
        /// </summary>
        /// <param name="rep">報告書情報</param>
        private void add_up_report(string rep)
        {
            add_report(ref _up_body_buf, ref _up_report, rep);
        }

        /// <summary>
        /// 報告書にサーバ処理に関する情報を追加する。
        /// </summary>
        /// <param name="rep">報告書情報</param>
        private void add_server_report(string rep)
        {
            add_report(ref _server_buf, ref _server_report, rep);
        }

        /// <summary>
        /// 報告書に情報を記録する。
        /// </summary>
        /// <param name="buf">報告書情報格納用バッファ</param>
        /// <param name="report">報告書情報</param>
        /// <param name="add">記録する情報</param>
        private void add_report(ref StringBuilder buf, ref string report, string add)
        {
            // Restores the full text before appending. Trace: add "a", then read gives "a\n" and
            // the builder is empty. Add "b", and the builder holds "a\nb\n" again with the cache
            // null. The next read then returns both lines.
            if (report != null)
            {
                buf.Append(report);
                report = null;
            }
            // Each entry ends with a line break, so the lines stay separate in the report.
            buf.Append(add).AppendLine();

            // Every recorded entry also goes to the Info log, whether or not the report is ever
            // read.
            _logger.Info(add);
        }
        #endregion

    }
}

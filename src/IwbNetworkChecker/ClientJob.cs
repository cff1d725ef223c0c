/*
 * Measures throughput from the client side against the five checker ports at the address held by
 * the base job, then reports the result back and closes each server session. Execute walks the
 * ports in a fixed order: ImageSend is measured by uploads and the rest by downloads. Each result
 * goes into a per-direction list and the report, and after each port a delay probe is sent to
 * every other port that has succeeded. Execute then sends the average download speed to every
 * successful port, and finally sends the termination size code to each one. Terminate only clears
 * a flag that the later steps check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Garnovo.Remote.Network;
using System.IO;
using System.Net.Sockets;

namespace Garnovo.IwbNetworkChecker {
    ///<summary>
    /// ジョブクラス： C/S > クライアント用ジョブ
    ///</summary>
    class ClientJob : BaseJob {
        #region constant

        /// <summary>
        /// _WAITING_TIME multiplies the configured client timeout into the millisecond values used
        /// for checker and stream timeouts. _TRIAL_TIME is the number of timed transfers averaged
        /// per port.
        /// </summary>
        const int _WAITING_TIME = 1000;
        const int _TRIAL_TIME = 5;

        #endregion
        #region static

        static readonly Logger _logger = new Logger(typeof(ClientJob).Name);

        #endregion

        enum Type {
            Down,
            Up
        }

        private Garnovo.Remote.Network.NetworkChecker _checker;
        /// <summary>
        /// Averages the download results only, skipping NaN entries left by failed ports. For
        /// example, [8e6, NaN, 4e6] gives 6e6, and an empty or all-NaN list gives NaN.
        /// </summary>
        public double Speed {
            get {return get_ave(_download_result);}
        }

        private double get_ave(List<double> container) {
            double sum = 0.0;
            int count = 0;
            foreach (var speed in container) {
                if (!double.IsNaN(speed)) {
                    sum += speed;
                    count++;
                }
            }
            if (count != 0) {
                return sum / count;
            } else {
                return double.NaN;
            }
        }

        /// <summary>
        /// Each measure_speed call appends exactly one entry to the list for its direction, NaN on
        /// failure.
        /// </summary>
        private List<double> _download_result = new List<double>();
        private List<double> _upload_result = new List<double>();
        private Report _report = new Report();

        private NccAppConfig _conf = new NccAppConfig();

        /// <summary>
        /// Cleared by Terminate and checked before each measurement, delay probe, speed report and
        /// disconnect, so a stopped job skips the remaining steps but still ends as Finished.
        /// </summary>
        private bool _run_continue = true;

        #region public method

        /// <summary>
        /// コンストラクタ
        /// </summary>
        internal ClientJob() : base(Garnovo.IwbNetworkChecker.Define.Role.Client) {
            _checker = new NetworkChecker();
            // Per-call timeout for the checker, computed from the configured client timeout.
            _checker.Timeout = (int)_conf.ClientTimeout * _WAITING_TIME;
        }

        public override void Execute() {
            _logger.Info("client measure start...");
            // Without an address nothing is measured and the job finishes as Failed.
            if (Address == null) {
                Status = Define.JobStatus.Failed;
                RaiseTaskFinishEvent(Define.JobStatus.Failed);
                return;
            }

            _run_continue = true;
            // down and up carry the chosen transfer size across ports, so a download size decided
            // on one port is reused by later download ports unless the decision returned 0.
            int down = 0;
            int up = 0;

            Define.TargetPort[] ports = {
        Define.TargetPort.Version,
        Define.TargetPort.Information,
        Define.TargetPort.ImageSend,
        Define.TargetPort.ImageReceive,
        Define.TargetPort.Message,
      };

            foreach (var target in ports) {
                _logger.Debug("measure..." + target);
                int port = (int)target;
                // The enum value is used directly as the port number, and only ImageSend is
                // measured in the upload direction.
                Type type = (target == Define.TargetPort.ImageSend) ? Type.Up : Type.Down;
                var stat = measure_speed(target, port, type, ref down, ref up);
                set_progress_stat(target, stat);
                // After each port, every other port for which is_success holds gets a delay probe,
                // so earlier ports are probed again as later ports finish.
                foreach (var dot in ports) {
                    if (target != dot && Address != null && _run_continue && is_success(dot)) {
                        _checker.MeasureDelay(Address.ToString(), (int)dot, false);
                    }
                }
                _logger.Debug("...version measure finished.");
            }

            // The speed sent is the average over all download results. The terminating requests
            // come only after every successful port has received it.
            foreach (var port in ports) {
                if (_run_continue && is_success(port)) {
                    _logger.Debug("send speed... : " + Speed);
                    send_speed(Address.ToString(), (int)port, Speed);
                }
            }
            foreach (var port in ports) {
                if (_run_continue && is_success(port)) {
                    _logger.Debug("disconnect..." + port);
                    // CdtInfoServer stops and marks its job Finished when it receives this size
                    // code.
                    disconnect_port((int)port);
                }
            }
            Status = Define.JobStatus.Finished;
            RaiseTaskFinishEvent(Define.JobStatus.Finished);
            _logger.Info("...client measure finished.");
        }

        public override void Terminate(Define.JobStatus stat) {
            _run_continue = false;
            _logger.Debug("client terminated.");
        }

        #endregion
        #region private method

        private bool measure_speed(Define.TargetPort target_port, int port, Type type, ref int down_size, ref int up_size) {
            _logger.Debug("measure speed [port] : " + port);
            if (!_run_continue) return false;
            if (Address == null) return false;
            bool result = false;
            double ave_speed, min_speed, max_speed;
            if (type == Type.Down) {

                // Five trials are averaged, and 500 is the waiting time that decide_download_size
                // uses to size each transfer.
                result = TryMeasureDownloadSpeed(
                  Address.ToString(), port, _TRIAL_TIME, 500,
                  out ave_speed, out min_speed, out max_speed, ref down_size);

                if (result) {
                    _download_result.Add(ave_speed);
                } else {
                    // A failure still appends NaN; the report then receives the out value 0 as the
                    // speed.
                    _download_result.Add(double.NaN);
                }

                _report.DownloadRequested(target_port.ToString(), down_size, ave_speed);
            } else {

                result = TryMeasureUploadSpeed(
                  Address.ToString(), port, _TRIAL_TIME, 500,
                  out ave_speed, out min_speed, out max_speed, ref up_size);

                if (result) {
                    _upload_result.Add(ave_speed);
                } else {
                    _upload_result.Add(double.NaN);
                }

                _report.UploadRequested(target_port.ToString(), up_size, ave_speed);
            }
            set_progress_stat(target_port, result);
            _logger.Info(string.Format("{0}[{1}] - ave:{2}, min:{3}, max:{4}",
              target_port, type, ave_speed, min_speed, max_speed));
            return result;
        }

        private bool disconnect_port(int port) {
            _logger.Debug("disconnect port : " + port);
            double result = _checker.MeasureDownloadSpeed(Address.ToString(), port, (int)Define.SizeCode.TERMINATION_CODE);
            return !double.IsNaN(result);
        }

        /// <summary>
        /// Starts from an assumed 200000 bits per second and raises the assumption tenfold until
        /// the measured speed is below ten times the assumption, for at most four rounds.
        /// </summary>
        private int decide_download_size(string host, int port, double waitingTimeToDownload) {
            double speed = 200000;
            int downloadSize = 0;

            // With a wait of 500 the first round requests 200000 × 500 / 8000 = 12500. Later
            // rounds request 125000, 1250000 and 12500000, and if all four rounds are fast the
            // last size is kept.
            for (int i = 0; i < 4; i++) {
                downloadSize = (int)(speed * waitingTimeToDownload / 8000);
                double result = _checker.MeasureDownloadSpeed(host, port, downloadSize);
                _logger.Debug("try[" + i + "] size=" + downloadSize + ", download speed=" + result + "bps");
                if (Double.IsNaN(result)) {
                    _logger.Debug("[Trace] Exit TryMeasureDownloadSpeed()");
                    return 0;
                }

                if (result < (speed * 10)) {
                    break;
                }

                speed *= 10;
            }

            _logger.Debug("downloadSize=" + downloadSize);

            // The result is at least 100000, so a slow link stopping after the 12500 round still
            // transfers 100000 per trial. A NaN round returns 0 instead.
            return Math.Max(downloadSize, 100000);
        }

        /// <summary>
        /// Mirrors decide_download_size using uploads: same starting speed, tenfold steps, four
        /// rounds, 100000 floor and 0 on a failed upload.
        /// </summary>
        private int decide_upload_size(string host, int port, double waitingTimeToUpload) {
            double speed = 200000;
            int uploadSize = 0;

            for (int i = 0; i < 4; i++) {
                uploadSize = (int)(speed * waitingTimeToUpload / 8000);
                double result = _checker.MeasureUploadSpeed(host, port, uploadSize);
                _logger.Debug("try[" + i + "] size=" + uploadSize + ", upload speed=" + result + "bps");
                if (Double.IsNaN(result)) {
                    _logger.Debug("[Trace] Exit TryMeasureUploadSpeed()");
                    return 0;
                }

                if (result < (speed * 10)) {
                    break;
                }

                speed *= 10;
            }

            _logger.Debug("uploadSize=" + uploadSize);

            return Math.Max(uploadSize, 100000);
        }

        private bool TryMeasureDownloadSpeed(string host, int port, int numOfTrial,
  double waitingTimeToDownload,
  out double averageDownloadSpeed, out double minDownloadSpeed, out double maxDownloadSpeed, ref int size) {

            _logger.Debug("[Trace] Enter TryMeasureDownloadSpeed()");

            averageDownloadSpeed = 0;
            minDownloadSpeed = 0;
            maxDownloadSpeed = 0;

            // A non-positive trial count or wait returns false with every out value left at 0.
            if (numOfTrial <= 0) {
                _logger.Debug("[Trace] Exit TryMeasureDownloadSpeed()");
                return false;
            }

            if (waitingTimeToDownload <= 0) {
                _logger.Debug("[Trace] Exit TryMeasureDownloadSpeed()");
                return false;
            }
            // A size already above 0 skips the size decision, which is how Execute reuses the size
            // decided on an earlier port.
            if (size <= 0) {
                size = decide_download_size(host, port, waitingTimeToDownload);
                _logger.Debug("downloadSize=" + size);
            }

            //--------------------------------
            //  Main route(until finish)
            //--------------------------------
            double sumOfDownloadSpeed = 0;
            // Starting min at MaxValue and max at MinValue lets the first successful trial set
            // both.
            double _minDownloadSpeed = Double.MaxValue;
            double _maxDownloadSpeed = Double.MinValue;

            // Dividing the sum by numOfTrial is correct because reaching the end means every trial
            // succeeded.
            for (int i = 0; i < numOfTrial; i++) {
                double downloadSpeed = _checker.MeasureDownloadSpeed(host, port, size);

                // A single failed trial discards the earlier ones: the method returns false and
                // the out values stay 0.
                if (Double.IsNaN(downloadSpeed)) {
                    _logger.Debug("[Trace] Exit TryMeasureDownloadSpeed()");
                    return false;
                }

                //  ダウンロード速度取得OK。
                sumOfDownloadSpeed += downloadSpeed;
                _logger.Debug("downloadSpeed=" + downloadSpeed);

                if (_minDownloadSpeed > downloadSpeed) {
                    _minDownloadSpeed = downloadSpeed;
                }

                if (_maxDownloadSpeed < downloadSpeed) {
                    _maxDownloadSpeed = downloadSpeed;
                }
            }

            //  最後に計算して抜ける
            averageDownloadSpeed = sumOfDownloadSpeed / numOfTrial;
            minDownloadSpeed = _minDownloadSpeed;
            maxDownloadSpeed = _maxDownloadSpeed;

            _logger.Debug("[Trace] Exit TryMeasureDownloadSpeed()");

            return true;
        }

        private bool TryMeasureUploadSpeed(
  string host, int port,
  int numOfTrial, double waitingTimeToUpload,
  out double averageUploadSpeed,
  out double minUploadSpeed,
  out double maxUploadSpeed, ref int size) {

            _logger.Debug("[Trace] Enter TryMeasureUploadSpeed()");

            averageUploadSpeed = 0;
            minUploadSpeed = 0;
            maxUploadSpeed = 0;
            // Clearing size here means the upload size is decided afresh on every call, whatever
            // the caller passed. The ref value returned is the newly decided size.
            size = 0;
            if (numOfTrial <= 0) {
                _logger.Debug("[Trace] Exit TryMeasureUploadSpeed()");
                return false;
            }

            if (waitingTimeToUpload <= 0) {
                _logger.Debug("[Trace] Exit TryMeasureUploadSpeed()");
                return false;
            }

            if (size <= 0) {
                size = decide_upload_size(host, port, waitingTimeToUpload);
                _logger.Debug("uploadSize=" + size);
            }

            //--------------------------------
            //  Main route(until finish)
            //--------------------------------
            double sumOfUploadSpeed = 0;
            double _minUploadSpeed = Double.MaxValue;
            double _maxUploadSpeed = Double.MinValue;

            for (int i = 0; i < numOfTrial; i++) {
                // Uses the same trial rules as the download path: a NaN result aborts with false
                // and zeroed out values.
                double uploadSpeed = _checker.MeasureUploadSpeed(host, port, size);

                if (Double.IsNaN(uploadSpeed)) {
                    _logger.Debug("[Trace] Exit TryMeasureUploadSpeed()"); return false;
                }

                //  アップロード速度取得OK。
                sumOfUploadSpeed += uploadSpeed;
                _logger.Debug("uploadSpeed=" + uploadSpeed);

                if (_minUploadSpeed > uploadSpeed) {
                    _minUploadSpeed = uploadSpeed;
                }

                if (_maxUploadSpeed < uploadSpeed) {
                    _maxUploadSpeed = uploadSpeed;
                }
            }

            //  最後に計算して抜ける
            averageUploadSpeed = sumOfUploadSpeed / numOfTrial;
            minUploadSpeed = _minUploadSpeed;
            maxUploadSpeed = _maxUploadSpeed;

            _logger.Debug("[Trace] Exit TryMeasureUploadSpeed()");

            return true;
        }

        /// <summary>
        /// Sends the speed as a hand-written HTTP GET over a plain TcpClient, so the server's GET
        /// handler can read it from the query string.
        /// </summary>
        private void send_speed(string host, int port, double speed) {
            //  スピードを送る
            _logger.Debug("[Trace] Enter MeasureDownloadSpeed()");
            Thread.Sleep(100);
            try {
                using var c = new TcpClient();
                c.Connect(IPAddress.Parse(host), port);
                Stream s = c.GetStream();
                // Read and write time out after the configured client timeout in milliseconds. A
                // timeout throws and is swallowed by the catch below.
                s.ReadTimeout = (int)_conf.ClientTimeout * _WAITING_TIME;
                s.WriteTimeout = (int)_conf.ClientTimeout * _WAITING_TIME;
                StreamWriter w = new StreamWriter(new BufferedStream(s));
                StreamReader r = new StreamReader(s);

                // Builds GET with the download path and the query ?size=<speed
                // code>&speed=<value>. The speed is truncated to uint, so 6543210.7 is sent as
                // 6543210.
                string req = new StringBuilder()
                  .Append("GET ").Append(Remote.Info.Url.DOWNLOAD).Append("?size=").Append(Define.SizeCode.INDICATE_SPEED_CODE)
                  .Append("&speed=").Append((uint)speed)
                  .Append(" HTTP/1.1\r\n").Append("Host: ").Append(host).Append("\r\n\r\n").ToString();

                w.Write(req);
                w.Flush();

                int contentLength = 0;
                // Header lines are read until the blank line that ends them, keeping the
                // Content-Length value if one appears.
                while (true) {
                    string line = r.ReadLine();
                    if (line == "") break;
                    if (line.StartsWith("Content-Length:")) {
                        contentLength = Int32.Parse(line.Substring(line.IndexOf(':') + 1));
                    }
                }

                //  受信開始
                if (contentLength > 0) {
                    // The body is read and discarded in chunks of up to 1000 characters. A stream
                    // that ends early throws.
                    char[] buff = new char[1000];
                    int len = contentLength;
                    while (len > 0) {
                        int read = r.Read(buff, 0, Math.Min(buff.Length, len));
                        if (read == 0) {
                            throw new IOException("cannot read data from stream");
                        }
                        len -= read;
                    }
                }

                w.Close();
                r.Close();
                s.Close();
                c.Close();
                _logger.Debug("[Trace] Exit MeasureDownloadSpeed()");
            } catch {
                _logger.Debug("[Trace] Exit MeasureDownloadSpeed()");
                return;
            }
        }

        #endregion
    }
}

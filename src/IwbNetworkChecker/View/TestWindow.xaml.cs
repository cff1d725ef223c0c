/*
 * Manual test window for the controls and the network code. On load it starts two progress
 * controls and presets the address box. One button advances the progress, one starts an
 * information server, and the client button measures download speed to the entered address and
 * shows the average, minimum and maximum. The measurement methods first grow a transfer size until
 * a trial is no longer much faster than guessed, then repeat trials at that size.
 */
using System;
using System.Windows;
using System.Net;
using Garnovo.Remote.Network;
using Garnovo.Remote.Info;
using System.Diagnostics;

namespace Garnovo.IwbNetworkChecker.View {
    /// <summary>
    /// TestWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class TestWindow : Window {
        /// <summary>
        /// Starting value for the server-to-client progress bar; button1 increments it.
        /// </summary>
        private uint _counter = 37;
        /// <summary>
        /// Created by the client start button. Both measurement methods call it, so that button
        /// must have run first.
        /// </summary>
        private NetworkChecker _checker;
        public TestWindow() {
            InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e) {
            // calibrate progressbar for server to client
            _prog_s2c.CountMax = 45;
            _prog_s2c.CurrentProgress = _counter;
            _prog_s2c.Start();

            _prg_anime.Start();

            // calibrate the value of IpAddressBox
            _ipaddress.IpAddress = new IPAddress(new Byte[] {
                10, 63, 70, 0
            });
        }

        private void button1_Click(object sender, RoutedEventArgs e) {
            // Pre-increment, so the first click shows one more than the starting value.
            _prog_s2c.CurrentProgress = ++_counter;
        }

        private void _btn_server_start_Click(object sender, RoutedEventArgs e) {
            var infoSrv = new Garnovo.Remote.Info.InformationServer((int)Define.TargetPort.Version);
            infoSrv.Start();
        }

        private void _btn_client_start_Click(object sender, RoutedEventArgs e) {
            _checker = new NetworkChecker();
            _checker.Timeout = 10000;

            double speed;
            double min;
            double max;
            // Runs three trials with a waiting time of 10*1000 and returns only after every trial,
            // so the results are ready for the message below.
            // A failed trial shows NaN instead of the zeros left in the outputs.
            if (!TryMeasureDownloadSpeed(_ipaddress.IpAddress.ToString(), (int)Define.TargetPort.Version, 3, 10*1000D, out speed, out min, out max)) {
                speed = min = max = double.NaN;
            }
            Console.WriteLine(string.Format("[SPEED] average:{0:0.0}, min:{1:0.0}, max:{2:0.0}", speed, min, max));
            MessageBox.Show(string.Format("[SPEED] average:{0:0.0}, min:{1:0.0}, max:{2:0.0}", speed, min, max),
                "SPEED", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// Returns false, with all three outputs left at 0, when numOfTrial or the waiting time is
        /// not positive or when any measurement returns NaN. Otherwise it returns true with the
        /// average, minimum and maximum of numOfTrial timed runs.
        /// </summary>
        public bool TryMeasureDownloadSpeed(string host, int port, int numOfTrial, double waitingTimeToDownload,
            out double averageDownloadSpeed, out double minDownloadSpeed, out double maxDownloadSpeed) {

            Console.WriteLine("[Trace] Enter TryMeasureDownloadSpeed()");

            averageDownloadSpeed = 0D;
            minDownloadSpeed = 0D;
            maxDownloadSpeed = 0D;

            if (numOfTrial <= 0) {
                Console.WriteLine("[Trace] Exit TryMeasureDownloadSpeed()");
                return false;
            }
            if (waitingTimeToDownload <= 0) {
                Console.WriteLine("[Trace] Exit TryMeasureDownloadSpeed()");
                return false;
            }

            // とりあえずダウンロード試験サイズを推定する
            var guessedDownloadSpeed = 200000D;
            int downloadSize = 0;
            // Sizing phase: size = guess * waitingTime / 8000, so a guess of 200000 with a waiting
            // time of 10000 gives 250000. A result below ten times the guess keeps that size.
            // Otherwise the guess grows tenfold, up to four tries (200000, 2000000, 20000000,
            // 200000000), and the last computed size is kept even if no break happened.
            for (int i = 0; i < 4; i++) {
                downloadSize = (int)(guessedDownloadSpeed * waitingTimeToDownload / 8000D);
                var tryDownloadSpeed = _checker.MeasureDownloadSpeed(host, port, downloadSize);
                Console.WriteLine("try[" + i + "] size=" + downloadSize + ", download speed=" + tryDownloadSpeed + "bps");

                if (double.IsNaN(tryDownloadSpeed)) {
                    Console.WriteLine("[Trace] Exit TryMeasureDownloadSpeed()");
                    return false;
                }
                if (tryDownloadSpeed < (guessedDownloadSpeed * 10)) {
                    break;
                }
                guessedDownloadSpeed *= 10;
            }
            Console.WriteLine("downloadSize=" + downloadSize);

            // maxSpeed accumulates the sum for the average, maxSpeedOver tracks the largest trial
            // and minSpeed the smallest. The extreme starting values let the first trial set both
            // extremes.
            double maxSpeed = 0;
            double minSpeed = double.MaxValue;
            double maxSpeedOver = double.MinValue;

            // そこでダウンロード回線速度を numOfTrial 回図り、max, min, averageをいただく。
            for (var i = 0; i < numOfTrial; i++) {
                var s = _checker.MeasureDownloadSpeed(host, port, downloadSize);
                if (double.IsNaN(s)) {
                    Console.WriteLine("[Trace] Exit TryMeasureDownloadSpeed()");
                    return false;
                }
                maxSpeed += s;
                Console.WriteLine("downloadSpeed=" + s);
                if (minSpeed > s) {
                    minSpeed = s;
                }
                if (maxSpeedOver < s) {
                    maxSpeedOver = s;
                }
            }
            // Example: trials of 4, 5 and 6 give a sum of 15, an average of 5, a minimum of 4 and
            // a maximum of 6.
            averageDownloadSpeed = maxSpeed / numOfTrial;
            minDownloadSpeed = minSpeed;
            maxDownloadSpeed = maxSpeedOver;

            Console.WriteLine("[Trace] Exit TryMeasureDownloadSpeed()");
            return true;
        }

        /// <summary>
        /// Same procedure as TryMeasureDownloadSpeed, but it times uploads through
        /// MeasureUploadSpeed and has the same false cases and sizing rule.
        /// </summary>
        public bool TryMeasureUploadSpeed(string host, int port, int numOfTrial, double waitingTimeToUpload,
            out double averageUploadSpeed, out double minUploadSpeed, out double maxUploadSpeed){

            Console.WriteLine("[Trace] Enter TryMeasureUploadSpeed()");

            averageUploadSpeed = 0D;
            minUploadSpeed = 0D;
            maxUploadSpeed = 0D;

            if (numOfTrial <= 0) {
                Console.WriteLine("[Trace] Exit TryMeasureUploadSpeed()");
                return false;
            }
            if (waitingTimeToUpload <= 0) {
                Console.WriteLine("[Trace] Exit TryMeasureUploadSpeed()");
                return false;
            }

            // とりあえずアップロード試験サイズを推定する
            var guessedUploadSpeed = 200000D;
            int uploadSize = 0;
            for (int i = 0; i < 4; i++) {
                uploadSize = (int)(guessedUploadSpeed * waitingTimeToUpload / 8000D);
                var tryUploadSpeed = _checker.MeasureUploadSpeed(host, port, uploadSize);
                Console.WriteLine("try[" + i + "] size=" + uploadSize + ", upload speed=" + tryUploadSpeed + "bps");

                if (double.IsNaN(tryUploadSpeed)) {
                    Console.WriteLine("[Trace] Exit TryMeasureUploadSpeed()");
                    return false;
                }
                // Same stopping rule: keep this size once a trial is below ten times the guess.
                if (tryUploadSpeed < (guessedUploadSpeed * 10)) {
                    break;
                }
                guessedUploadSpeed *= 10;
            }
            Console.WriteLine("uploadSize=" + uploadSize);

            double maxSpeed = 0;
            double minSpeed = double.MaxValue;
            double maxSpeedOver = double.MinValue;

            // そこでアップロード回線速度を numOfTrial 回図り、max, min, averageをいただく。
            for (var i = 0; i < numOfTrial; i++) {
                var s = _checker.MeasureUploadSpeed(host, port, uploadSize);
                if (double.IsNaN(s)) {
                    Console.WriteLine("[Trace] Exit TryMeasureUploadSpeed()");
                    return false;
                }
                maxSpeed += s;
                Console.WriteLine("uploadSpeed=" + s);
                if (minSpeed > s) {
                    minSpeed = s;
                }
                if (maxSpeedOver < s) {
                    maxSpeedOver = s;
                }
            }
            averageUploadSpeed = maxSpeed / numOfTrial;
            minUploadSpeed = minSpeed;
            maxUploadSpeed = maxSpeedOver;

            Console.WriteLine("[Trace] Exit TryMeasureUploadSpeed()");
            return true;
        }

    }
}

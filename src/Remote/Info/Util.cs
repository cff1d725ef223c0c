/*
 * Static helpers that locate the program's directory and build random test payloads.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using Garnovo.IwbNetworkChecker;

namespace Garnovo.Remote.Info {
    internal static class Util {
        private static readonly Logger _logger = new Logger(typeof(Util).Name);
        private static readonly Logger _traceLogger = new Logger(typeof(Util).Name);

        /// <summary>
        /// Uses the entry assembly's folder, and falls back to the process working directory when
        /// GetEntryAssembly returns null.
        /// </summary>
        public static string GetCurrentDir() {
            _traceLogger.Debug("[Trace] Enter GetCurrentDir()");
            String currentDir = null;
            var assembly = Assembly.GetEntryAssembly();
            if (assembly == null) {
                currentDir = System.IO.Directory.GetCurrentDirectory();
            } else {
                currentDir = Path.GetDirectoryName(assembly.Location);
            }
            _traceLogger.Debug("[Trace] Exit GetCurrentDir()");
            return currentDir;
        }
        /// <summary>
        /// Fills size bytes with random printable ASCII: step is 95, so Next(95) gives 0 to 94, and
        /// adding the space code 32 yields 32 to 126. A size of 0 returns an empty array; a
        /// negative size makes the array allocation throw.
        /// </summary>
        public static byte[] GenerateRandomData(int size) {
            _traceLogger.Debug("[Trace] Enter GenerateRandomData()");
            byte[] response = new byte[size];
            var rand = new Random();
            var step = '~' - ' ' + 1;
            for (var i = 0; i < size; ++i) {
                int next = rand.Next(step) + ' ';
                response[i] = (byte)next;
            }
            _traceLogger.Debug("[Trace] Exit GenerateRandomData()");
            return response;
        }
    }
}

/*
 * Named logger that writes each message as one formatted line to System.Diagnostics.Trace, with
 * the level set by which of the four public methods is called.
 */
using System;
using System.Diagnostics;

namespace Garnovo.IwbNetworkChecker
{
    /// <summary>
    /// ロガー：1 行（時刻、レベル、名前、メッセージ）を Trace へ出力する
    /// </summary>
    public class Logger
    {
        // ロガー名
        private readonly string _name;

        public Logger(string name)
        {
            _name = name;
        }

        public void Debug(object message)
        {
            write("DEBUG", message);
        }

        public void Info(object message)
        {
            write("INFO", message);
        }

        public void Warn(object message)
        {
            write("WARN", message);
        }

        public void Error(object message)
        {
            write("ERROR", message);
        }

        private void write(string level, object message)
        {
            // The line holds local time to the millisecond, the level in brackets, the logger
            // name, a dash, then the message text; where it appears depends on the configured
            // Trace listeners.
            Trace.WriteLine(string.Format("{0:yyyy/MM/dd HH:mm:ss.fff} [{1}] {2} - {3}", DateTime.Now, level, _name, message));
        }
    }
}

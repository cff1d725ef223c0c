/*
 * A trace listener that writes text to one file, with Write, Close and Flush serialized by a
 * single lock object. The file is opened lazily on the first write. If opening raises IOException,
 * it tries up to three names in total, adding a timestamp for the later tries, and keeps the name
 * that succeeds. The encoding defaults to Shift_JIS unless an Encoding attribute is configured,
 * and that attribute is read once. After Close, the next Write reopens the file and overwrites it.
 */
namespace Garnovo.IwbNetworkChecker
{
    using System;
    using System.Diagnostics;
    using System.Text;
    using System.IO;

    /// <summary>
    /// スレッドセーフなテキストファイルへのトレース出力
    /// </summary>
    public class ThreadSafeTextWriterTraceListner : TraceListener
    {
        private System.Text.Encoding Encoding
        {
            get
            {
                // The Encoding attribute is read on first use and cached through _attributeLoaded,
                // not in the constructor.
                this.LoadAttribute();
                return this._encoding;
            }
        }
        public override bool IsThreadSafe
        {
            get
            {
                return true; //We're only thread-safe.  It doesn't say we're transaction-safe.
            }
        }

        private string _fname;
        private TextWriter _stream;
        private System.Text.Encoding/*!*/ _encoding = System.Text.Encoding.GetEncoding("Shift_JIS");
        private object _lockObj = new object();

        public ThreadSafeTextWriterTraceListner(string fileNameTemplate)
        {
            this._fname = fileNameTemplate;
        }

        /// <overloads>
        /// Writes trace information, a message, to an output file.
        /// </overloads> 
        public override void Write(string message)
        {
            // Monitor locks are reentrant, so a nested Write on the same thread, from indent
            // writing, doesn't block.
            lock (this._lockObj)
            {
                if (this.EnsureTextWriter())
                {
                    if (this.NeedIndent)
                    {
                        this.WriteIndent();
                    }

                    this._stream.Write(message);
                }
            }
        }

        public override void WriteLine(string message)
        {
            // Routing through Write means the line is written under the lock and gets indentation
            // at most once.
            this.Write(message + Environment.NewLine);
        }

        public override void Close()
        {
            lock (this._lockObj)
            {
                if (this._stream != null)
                {
                    this._stream.Close();
                }
                // Clearing the writer lets EnsureTextWriter reopen the file on the next Write;
                // since it opens with append false, earlier output is overwritten.
                this._stream = null;
            }
        }

        public override void Flush()
        {
            lock (this._lockObj)
            {
                if (this._stream != null)
                {
                    this._stream.Flush();
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Only the explicit-dispose path closes the writer, because a finalizer must not touch
            // other managed objects.
            if (disposing)
            {
                this.Close();
            }
            base.Dispose(disposing);
        }

        private bool EnsureTextWriter()
        {
            // Does no locking itself and relies on Write holding _lockObj.
            if (this._stream == null)
            {
                string fname = this._fname;
                // Example: for template "trace.log", a failed open tries "trace.log" followed by a
                // yyMMdd-HHmmss-ff timestamp. After three failures it returns false, Write drops
                // the message, and the next Write tries again.
                for (int i = 0; i < 3; i++)
                {
                    try
                    {
                        this._stream = new StreamWriter(fname, false, this.Encoding);
                        // Keeps the name that worked, so later reopens and fallbacks build on it.
                        this._fname = fname;
                        break;
                    }
                    catch (IOException)
                    { // Usually means the file is locked by another process/app domain.

                        fname = this._fname + DateTime.Now.ToString("yyMMdd-HHmmss-ff");
                    }
                }
            }
            return this._stream != null;
        }

        /// <summary>
        /// Gets the custom attributes supported by the trace listener.
        /// </summary>
        /// <returns>
        /// A string array naming the custom attributes supported by the trace listener, or null if there are no custom attributes.
        /// </returns>
        protected override string[] GetSupportedAttributes()
        {
            // Declaring the attribute lets configuration supply Encoding without being rejected.
            return new string[] { "Encoding" };
        }
        private bool _attributeLoaded;

        private void LoadAttribute()
        {
            if (!this._attributeLoaded)
            {
                if (this.Attributes.ContainsKey("Encoding"))
                {
                    this._encoding = System.Text.Encoding.GetEncoding(this.Attributes["Encoding"]);
                }

                this._attributeLoaded = true;
            }
        }
    }
}

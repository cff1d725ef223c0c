/*
 * Measures latency, download throughput and upload throughput against an HTTP endpoint over a raw
 * TcpClient. It writes HTTP/1.1 requests by hand and reads the response headers line by line up to
 * the blank line. Each measurement waits 100 ms, opens its own connection, and returns double.NaN
 * on any exception instead of throwing. The shorter overloads fill in port 80 and a size of 100000
 * bytes. The Timeout property applies to stream reads and writes only, not to Connect.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Net.Sockets;
using System.Net;
using System.IO;
using System.Threading;
using Garnovo.Remote.Info;

namespace Garnovo.Remote.Network
{
	/// <summary>
	/// ネットワーク速度測定クラス
	/// </summary>
	public class NetworkChecker
	{
		#region Method Section

		private static readonly Garnovo.IwbNetworkChecker.Logger _logger = new Garnovo.IwbNetworkChecker.Logger(typeof(NetworkChecker).Name);

		private static readonly Garnovo.IwbNetworkChecker.Logger _traceLogger =  new Garnovo.IwbNetworkChecker.Logger(typeof(NetworkChecker).Name);

		private const int PORT = 80;
		private const int DEFAULT_SIZE = 100000;
		/// <summary>
		/// This is in milliseconds and is copied into Timeout by the constructor. Every later
		/// measurement reads Timeout, so a caller can change the value after construction.
		/// </summary>
		private const int TIMEOUT = 20000;


		/// <summary>
		/// コンストラクタ
		/// </summary>
		public NetworkChecker()
		{
			_traceLogger.Debug("[Trace] Enter NetworkChecker()");

			this.Timeout = TIMEOUT;

			_traceLogger.Debug("[Trace] Exit NetworkChecker()");
		}
		/// <summary>
		/// タイムアウト（ミリ秒）
		/// </summary>
		public int Timeout { get; set; }

		/// <summary>
		/// 遅延時間[ms]を取得する
		/// </summary>
		/// <param name="host"></param>
		/// <returns></returns>
		public double MeasureDelay(string host)
		{
			_traceLogger.Debug("[Trace] Enter MeasureDelay()");

			// With two arguments this binds to the three-parameter overload, with isCheckConnect
			// defaulting to false.
			double rtn = this.MeasureDelay(host, PORT);

			_traceLogger.Debug("[Trace] Exit MeasureDelay()");

			return rtn;
		}


		/// <summary>
		/// 遅延時間[ms]を取得する
		/// </summary>
		/// <param name="host"></param>
		/// <param name="port"></param>
		/// <returns></returns>
		public double MeasureDelay(string host, int port, bool isCheckConnect = false)
		{
			_traceLogger.Debug("[Trace] Enter MeasureDelay()");

			Thread.Sleep(100);
			TcpClient client = null;
			StreamWriter writer = null;
			StreamReader reader = null;
			NetworkStream ns = null;
			try {
				client = new TcpClient();
				// IPAddress.Parse accepts only an address literal, so a host name makes it throw
				// and the method returns NaN.
				client.Connect(IPAddress.Parse(host), port);

				// In connection-only mode the method returns 0 as soon as Connect succeeds, and
				// finally still closes the client.
				if (isCheckConnect) {
					return 0;
				}

				ns = client.GetStream();
				ns.ReadTimeout = Timeout;
				ns.WriteTimeout = Timeout;
				writer = new StreamWriter(new BufferedStream(ns));
				reader = new StreamReader(ns);
				string message = "GET " + Url.DELAY + " HTTP/1.1\r\n" +
				                "Host: " + host +
				                "\r\n\r\n";
				// Timing starts just before the request is written and stops at the blank line
				// that ends the headers. Any body is never read, and the result has
				// whole-millisecond resolution.
				Stopwatch sw = new Stopwatch();
				sw.Start();
				writer.Write(message);
				writer.Flush();
	
				string line;
				do {
					line = reader.ReadLine();
					// A null line means the stream ended before the headers finished. The
					// IOException sends the method to the catch block, which returns NaN.
					if (line == null)
						throw new IOException("cannot read data from stream");
				} while (line != "");
				
				sw.Stop();

				_traceLogger.Debug("[Trace] Exit MeasureDelay()");

				return sw.ElapsedMilliseconds;
			} catch (Exception) {
				_traceLogger.Debug("[Trace] Exit MeasureDelay()");

				return double.NaN;
			} finally {
				// Each close has its own try, so a failure closing one object does not skip
				// closing the others.
				try {
					if (writer != null) { writer.Close(); }
				} catch (Exception e) {
					_traceLogger.Debug(e.Message);
				}
				try {
					if (reader != null) { reader.Close(); }
				} catch (Exception e) {
					_traceLogger.Debug(e.Message);
				}
				try {
					if (ns != null) { ns.Close(); }
				} catch (Exception e) {
					_traceLogger.Debug(e.Message);
				}
				try {
					if (client != null) { client.Close(); }
				} catch (Exception e) {
					_traceLogger.Debug(e.Message);
				}
			}
		}


		/// <summary>
		/// ダウンロード速度[b/s]を取得する
		/// </summary>
		/// <param name="host"></param>
		/// <returns></returns>
		public double MeasureDownloadSpeed(string host)
		{
			_traceLogger.Debug("[Trace] Enter MeasureDownloadSpeed()");

			double rtn =  this.MeasureDownloadSpeed(host, PORT, DEFAULT_SIZE);

			_traceLogger.Debug("[Trace] Exit MeasureDownloadSpeed()");

			return rtn;
		}
		/// <summary>
		/// ダウンロード速度[b/s]を取得する
		/// </summary>
		/// <param name="host"></param>
		/// <param name="port"></param>
		/// <returns></returns>
		public double MeasureDownloadSpeed(string host, int port)
		{
			_traceLogger.Debug("[Trace] Enter MeasureDownloadSpeed()");

			double rtn = this.MeasureDownloadSpeed(host, port, DEFAULT_SIZE);

			_traceLogger.Debug("[Trace] Exit MeasureDownloadSpeed()");

			return rtn;
		}


		/// <summary>
		/// ダウンロード速度[b/s]を取得する
		/// </summary>
		/// <param name="host"></param>
		/// <param name="size"></param>
		/// <returns></returns>
		public double MeasureDownloadSpeed(string host, int port, int size)
		{
			_traceLogger.Debug("[Trace] Enter MeasureDownloadSpeed()");

			System.Threading.Thread.Sleep(100);
			try
			{
				using TcpClient client = new TcpClient();
				client.Connect(IPAddress.Parse(host), port);
				NetworkStream ns = client.GetStream();
				ns.ReadTimeout = this.Timeout;
				ns.WriteTimeout = this.Timeout;
				StreamWriter writer = new StreamWriter(new BufferedStream(ns));
				StreamReader reader = new StreamReader(ns);

				// リクエストの送信
				string message = "GET " + Url.DOWNLOAD + "?size=" + size + " HTTP/1.1\r\n" +
				                "Host: " + host +
				                "\r\n\r\n";
				writer.Write(message);
				writer.Flush();

				// ボディの長さを得る
				int length = 0;
				string str = null;
				// If the stream ends first, ReadLine returns null. That null passes the != ""
				// test, and StartsWith then throws, so the method returns NaN.
				while ((str = reader.ReadLine()) != "")
				{
					// int.Parse accepts the space after the colon, because its default number
					// style allows leading and trailing white space.
					if (str.StartsWith("Content-Length:"))
						length = int.Parse(str.Substring(str.IndexOf(':') + 1));
				}

				// ボディを受信
				Stopwatch sw = new Stopwatch();
				// Only the body transfer is timed. The request and the header exchange are
				// excluded.
				sw.Start();
				if (length > 0)
				{
					char[] buf = new char[1000];
					int remaining = length;
					while (remaining > 0)
					{
						// Reads at most 1000 characters at a time and never beyond Content-Length.
						// It stops once the count reaches zero, or throws if the stream ends
						// early.
						int readed = reader.Read(buf, 0, Math.Min(buf.Length, remaining));
						if (readed == 0)
							throw new IOException("cannot read data from stream");
						remaining -= readed;
					}
				}
				sw.Stop();

				// 終了
				writer.Close();
				reader.Close();
				ns.Close();
				client.Close();

				// The result is in bits per second. For example, 100000 bytes received in 0.5 s
				// give 800000 / 0.5 = 1,600,000.
				double speed = (length * 8) / sw.Elapsed.TotalSeconds;

				_traceLogger.Debug("[Trace] Exit MeasureDownloadSpeed()");

				return speed;
			}
			catch
			{
				_traceLogger.Debug("[Trace] Exit MeasureDownloadSpeed()");

				return double.NaN;
			}
		}

		/// <summary>
		/// アップロード速度[b/s]を取得する
		/// </summary>
		/// <param name="host"></param>
		/// <returns></returns>
		public double MeasureUploadSpeed(string host)
		{
			_traceLogger.Debug("[Trace] Enter MeasureUploadSpeed()");

			double rtn = this.MeasureUploadSpeed(host, PORT, DEFAULT_SIZE);

			_traceLogger.Debug("[Trace] Exit MeasureUploadSpeed()");

			return rtn;
		}

		/// <summary>
		/// アップロード速度[b/s]を取得する
		/// </summary>
		/// <param name="host"></param>
		/// <param name="port"></param>
		/// <returns></returns>
		public double MeasureUploadSpeed(string host, int port)
		{
			_traceLogger.Debug("[Trace] Enter MeasureUploadSpeed()");

			double rtn = this.MeasureUploadSpeed(host, port, DEFAULT_SIZE);

			_traceLogger.Debug("[Trace] Exit MeasureUploadSpeed()");

			return rtn;
		}

		/// <summary>
		/// アップロード速度[b/s]を取得する
		/// </summary>
		/// <param name="host"></param>
		/// <param name="size"></param>
		/// <returns></returns>
		public double MeasureUploadSpeed(string host, int port, int size)
		{
			_traceLogger.Debug("[Trace] Enter MeasureUploadSpeed()");

			Thread.Sleep(100);
			try {
				// The payload is random data of exactly size bytes, matching the Content-Length
				// header sent.
				byte[] dummy = Util.GenerateRandomData(size);

				using TcpClient client = new TcpClient();
				client.Connect(IPAddress.Parse(host), port);
				NetworkStream ns = client.GetStream();
				ns.ReadTimeout = this.Timeout;
				ns.WriteTimeout = this.Timeout;

				BufferedStream bs = new BufferedStream(ns);
				StreamWriter writer = new StreamWriter(bs);
				StreamReader reader = new StreamReader(ns);

				// リクエストの送信
				string message = "POST " + Url.UPLOAD + " HTTP/1.1\r\n" +
					"Content-Type: application/octet-stream\r\n" +
					"Host: " + host + "\r\n" +
					"Content-Length: " + size + "\r\n\r\n";
				writer.Write(message);
				// The writer must be flushed before the raw body goes into bs. Otherwise header
				// text still held in the writer would reach the socket after the body.
				writer.Flush();

				// ボディの送信
				bs.Write(dummy, 0, dummy.Length);
				bs.Flush();

				// ボディの長さを得る
				int length = 0;
				string str = null;
				while ((str = reader.ReadLine()) != "") {
					if (str.StartsWith("Content-Length:"))
						length = int.Parse(str.Substring(str.IndexOf(':') + 1));
				}

				// ボディを受信
				double speed = double.NaN;
				// The speed is not timed here. It is the number the server returns in its response
				// body, so a response without a body leaves NaN.
				if (length > 0) {
					char[] buf = new char[1000];
					int remaining = length;
					StringBuilder sb = new StringBuilder();
					while (remaining > 0) {
						int readed = reader.Read(buf, 0, Math.Min(buf.Length, remaining));
						if (readed == 0)
							throw new IOException("cannot read data from stream");
						sb.Append(buf, 0, readed);
						remaining -= readed;
					}
					// The collected body text is parsed as a double, and text that does not parse
					// throws, so the method returns NaN.
					speed = double.Parse(sb.ToString());
				}

				writer.Close();
				bs.Close();
				reader.Close();
				ns.Close();
				client.Close();

				_traceLogger.Debug("[Trace] Exit MeasureUploadSpeed()");

				return speed;
			}
			catch
			{
				_traceLogger.Debug("[Trace] Exit MeasureUploadSpeed()");

				return double.NaN;
			}
		}

		#endregion
	}
}

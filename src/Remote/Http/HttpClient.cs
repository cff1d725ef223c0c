/*
 * Fetches a page body over HTTP with the proxy turned off and a timeout on each request, and
 * returns null instead of an exception when the request or the read fails.
 */
using System.Net;
using System.IO;

namespace Garnovo.Remote.Http
{
	internal class HttpClient
	{
		private static readonly Garnovo.IwbNetworkChecker.Logger _traceLogger = new Garnovo.IwbNetworkChecker.Logger(typeof(HttpClient).Name);

		private int _timeout = 10000;
		/// <summary>
		/// Zero or negative values are ignored, so the timeout keeps its last positive value, which
		/// is 10000 ms by default.
		/// </summary>
		public int Timeout { get { return _timeout; } set { if (value > 0) _timeout = value; } }

		public HttpClient()
		{
		}

		public string Get(string url)
		{
			_traceLogger.Debug("[Trace] Enter Get()");
			HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
			req.Proxy = null;
			req.Timeout = Timeout;
			req.ReadWriteTimeout = Timeout;

			try
			{
				using HttpWebResponse res = (HttpWebResponse)req.GetResponse();
				Stream s = res.GetResponseStream();
				StreamReader sr = new StreamReader(s);
				string response = sr.ReadToEnd();
				sr.Close();
				s.Close();

				_traceLogger.Debug("[Trace] Exit Get()");
				return response;
			}
			catch
			{
				_traceLogger.Debug("[Trace] Exit Get()");
				return null;
			}
		}
	}
}

/*
 * Describes this machine from local XML configuration files and fetches the same kinds of data
 * from a remote host over HTTP. The default InformationGetter constructor reads information.config
 * through GetConfig, which also calls LoadTransports to collect ports from up to three server
 * config files. All of this goes into a Hashtable that InformationGetterSettings turns into typed
 * properties. The GetMy* methods answer from those settings or from the license manager without
 * any network traffic. The remote methods accept only a literal IP address, issue a GET with the
 * configured Timeout and parse the reply as XML, returning null on any failure.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Xml.Linq;
using System.Xml.XPath;

using Garnovo.Common;
using Garnovo.IwbNetworkChecker;
using Garnovo.Remote.Http;

using Garnovo.License.GarnovoLicenseLib;

namespace Garnovo.Remote.Info
{
    /// <summary>
    /// Typed view of the Hashtable built by GetConfig, keyed by "name", "type", "description",
    /// "version" and "transports".
    /// </summary>
    internal class InformationGetterSettings
    {
        private static readonly Logger _traceLogger = new Logger(typeof(InformationGetterSettings).Name);

        public InformationGetterSettings(Hashtable config)
        {
            _traceLogger.Debug("[Trace] Enter InformationGetterSettings()");
            // With no config, the strings stay null and Transports is empty rather than null, so
            // GetMyTransports can still enumerate it.
            if (config == null)
            {
                Transports = new List<Transport>();
                _traceLogger.Debug("[Trace] Exit InformationGetterSettings()");
                return;
            }
            // A missing key or a non-string value gives null through the as-cast instead of
            // throwing.
            Name = config["name"] as string;
            Type = config["type"] as string;
            Description = config["description"] as string;
            Version = config["version"] as string;
            object obj = config["transports"];
            // Any transports value that is not a List<Transport> is replaced by an empty list.
            if (obj != null && obj is List<Transport>)
            {
                Transports = (List<Transport>)obj;
            }
            else
            {
                Transports = new List<Transport>();
            }
            _traceLogger.Debug("[Trace] Exit InformationGetterSettings()");
        }

        /// <summary>
        /// 情報サーバ名を取得／設定する。
        /// </summary>
        /// <value>情報サーバ[文字列]</value>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// 情報サーバタイプを取得／設定する。
        /// </summary>
        /// <value>情報サーバタイプ[文字列]</value>
        public string Type
        {
            get;
            set;
        }

        /// <summary>
        /// 情報サーバ説明文を取得／設定する。
        /// </summary>
        /// <value>情報サーバ説明文[文字列]</value>
        public string Description
        {
            get;
            set;
        }

        /// <summary>
        /// 情報サーババージョンを取得／設定する。
        /// </summary>
        /// <value>情報サーババージョン[文字列]</value>
        public string Version
        {
            get;
            set;
        }

        public List<Transport> Transports
        {
            get;
            set;
        }
    }

    public class InformationGetter
    {
        #region private
        private const string CONF_DIR = "Conf";
        private const string SERVER_DIR = "Server";
        private const string INFORMATION_CONF_FNAME = "information.config";
        private const string INFORMATION_SERVER_CONF_FNAME = "information_server.config";
        private const string MESSAGE_SHARING_SERVER_CONF_FNAME = "message_sharing_server.config";
        private const string IMAGE_SHARING_SERVER_CONF_FNAME = "image_sharing_server.config";
        private const string PATH_INFORMATION = "garnovo/configuration/information";
        private const string PATH_INFORMATION_SERVER = "garnovo/configuration/information_server";
        private const string PATH_MESSAGE_SHARING_SERVER = "garnovo/configuration/message_sharing";
        private const string PATH_IMAGE_SHARING_SERVER = "garnovo/configuration/image_sharing_server";
        private const int PORT = 80;
        /// <summary>
        /// Fixed at construction; later changes to the config files are not seen by this instance.
        /// </summary>
        private InformationGetterSettings _settings;
        /// <summary>
        /// In milliseconds, matching the documented ten-second default.
        /// </summary>
        private int _timeout = 10 * 1000;

        private static readonly Logger _logger = new Logger(typeof(InformationGetter).Name);
        private static readonly Logger _traceLogger = new Logger(typeof(InformationGetter).Name);

        #endregion
        public InformationGetter()
        {
            _traceLogger.Debug("[Trace] Enter InformationGetter()");
            Hashtable config = GetConfig();
            _settings = new InformationGetterSettings(config);
            _traceLogger.Debug("[Trace] Exit InformationGetter()");
        }

        public InformationGetter(Hashtable config)
        {
            _traceLogger.Debug("[Trace] Enter InformationGetter()");
            _settings = new InformationGetterSettings(config);
            _traceLogger.Debug("[Trace] Exit InformationGetter()");
        }

        /// <summary>
        /// Reads the whole file and returns the first node at xpath, or null when the file has no
        /// such node. Parsing errors from XDocument.Parse propagate to the caller.
        /// </summary>
        private XPathNavigator GetNavigator(string path, string xpath)
        {
            _traceLogger.Debug("[Trace] Enter GetNavigator()");
            string text = null;
            using (StreamReader sr = new StreamReader(path))
            {
                text = sr.ReadToEnd();
                sr.Close();
            }
            XDocument doc = XDocument.Parse(text);
            XPathNavigator navi = doc.CreateNavigator();
            _traceLogger.Debug("[Trace] Exit GetNavigator()");
            return navi.SelectSingleNode(xpath);
        }

        /// <summary>
        /// Looks for information.config first under the current directory's Conf folder, then in
        /// the client config folder. If neither file exists, it returns an empty table. Keys are
        /// added in the order name, type, description, version, transports. An exception part-way
        /// is logged, and the partly filled table is still returned.
        /// </summary>
        private Hashtable GetConfig()
        {
            _traceLogger.Debug("[Trace] Enter GetConfig()");
            Hashtable config = new Hashtable();
            try
            {
                string dir = Util.GetCurrentDir();
                string confFilePath = Path.Combine(dir, CONF_DIR, INFORMATION_CONF_FNAME);

                if (!File.Exists(confFilePath))
                {
                    string exedir = Garnovo.Common.Utils.GetConfigFolder(Garnovo.Common.Utils.ProcTarget.Client);
                    confFilePath = Path.Combine(exedir, INFORMATION_CONF_FNAME);
                }
                _logger.Debug("CONFFILEPATH = " + confFilePath);
                if (!File.Exists(confFilePath))
                {
                    _traceLogger.Debug("[Trace] Exit GetConfig()");
                    return config;
                }
                // If the information element is missing, navi is null and the next call throws;
                // the catch below turns that into the partial result.
                XPathNavigator navi = GetNavigator(confFilePath, PATH_INFORMATION);

                XPathNavigator node = navi.SelectSingleNode("name");
                string name = null;
                if (node != null)
                {
                    name = node.Value;
                    config.Add("name", name);
                }
                _logger.Info("name = " + name);

                node = navi.SelectSingleNode("type");
                string type = null;
                if (node != null)
                {
                    type = node.Value;
                    config.Add("type", type);
                }
                _logger.Info("type = " + type);

                string desc = null;
                node = navi.SelectSingleNode("description");
                if (node != null)
                {
                    desc = node.Value;
                    config.Add("description", desc);
                }
                _logger.Info("description = " + desc);

                string ver = null;
                node = navi.SelectSingleNode("version");
                if (node != null)
                {
                    ver = node.Value;
                    config.Add("version", ver);
                }
                _logger.Info("version = " + ver);

                // Transports are loaded even when some of the text fields were absent, but only
                // when information.config itself exists.
                List<Transport> transports = LoadTransports();

                config.Add("transports", transports);

                foreach (Transport transport in transports)
                {
                    _logger.Info("transport = " + transport.ToString());
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
            _traceLogger.Debug("[Trace] Exit GetConfig()");
            return config;
        }

        /// <summary>
        /// Returns the port under xpath when it parses as an integer from 0 to 65535. A missing
        /// element, text that is not a number, or an out-of-range value such as "70000" gives
        /// int.MinValue.
        /// </summary>
        private int GetPort(XPathNavigator navi, string xpath)
        {
            _traceLogger.Debug("[Trace] Enter GetPort()");

            XPathNavigator value = navi.SelectSingleNode(xpath);

            int port;
            if (value != null && int.TryParse(value.Value, out port) && port >= 0 && port <= 65535)
            {
                _traceLogger.Debug("[Trace] Exit GetPort()");
                return port;
            }

            _traceLogger.Debug("[Trace] Exit GetPort()");
            return int.MinValue;
        }

        /// <summary>
        /// Collects transports from three optional files, each looked up first under Conf and then
        /// under Server\Conf. The information server adds one Http entry, the message sharing
        /// server adds one Tcp entry, and the image sharing server adds three Tcp entries for port,
        /// send_port and recv_port, in that order. At most five entries result. Ports are used as
        /// GetPort returns them, including int.MinValue. An exception stops further loading, but
        /// the entries already added are returned.
        /// </summary>
        private List<Transport> LoadTransports()
        {
            _traceLogger.Debug("[Trace] Enter LoadTransports()");
            List<Transport> transports = new List<Transport>();

            try
            {
                int port;
                string dir = Util.GetCurrentDir();
                string confFilePath = null;

                confFilePath = Path.Combine(dir, CONF_DIR, INFORMATION_SERVER_CONF_FNAME);
                if (!File.Exists(confFilePath))
                {
                    confFilePath = Path.Combine(dir, SERVER_DIR, CONF_DIR, INFORMATION_SERVER_CONF_FNAME);
                }

                if (File.Exists(confFilePath))
                {
                    XPathNavigator navi = GetNavigator(confFilePath, PATH_INFORMATION_SERVER);

                    port = GetPort(navi, "port");

                    transports.Add(new Transport(Protocol.Http, port));
                }

                confFilePath = null;

                confFilePath = Path.Combine(dir, CONF_DIR, MESSAGE_SHARING_SERVER_CONF_FNAME);
                if (!File.Exists(confFilePath))
                {
                    confFilePath = Path.Combine(dir, SERVER_DIR, CONF_DIR, MESSAGE_SHARING_SERVER_CONF_FNAME);
                }

                if (File.Exists(confFilePath))
                {
                    XPathNavigator navi = GetNavigator(confFilePath, PATH_MESSAGE_SHARING_SERVER);

                    port = GetPort(navi, "port");

                    transports.Add(new Transport(Protocol.Tcp, port));
                }

                string confFilePath_image_sharing = null;

                confFilePath_image_sharing = Path.Combine(dir, CONF_DIR, IMAGE_SHARING_SERVER_CONF_FNAME);
                if (!File.Exists(confFilePath_image_sharing))
                {
                    confFilePath_image_sharing = Path.Combine(dir, SERVER_DIR, CONF_DIR, IMAGE_SHARING_SERVER_CONF_FNAME);
                }

                if (File.Exists(confFilePath_image_sharing))
                {
                    XPathNavigator navi = GetNavigator(confFilePath_image_sharing, PATH_IMAGE_SHARING_SERVER);

                    port = GetPort(navi, "port");

                    transports.Add(new Transport(Protocol.Tcp, port));

                    port = GetPort(navi, "send_port");

                    transports.Add(new Transport(Protocol.Tcp, port));

                    port = GetPort(navi, "recv_port");

                    transports.Add(new Transport(Protocol.Tcp, port));
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
            _traceLogger.Debug("[Trace] Exit LoadTransports()");
            return transports;
        }

        /// <summary>
        /// Accepts only strings that IPAddress.TryParse reads as an address, so host names are
        /// rejected before any request is made.
        /// </summary>
        private bool CheckHost(string host)
        {
            _traceLogger.Debug("[Trace] Enter CheckHost()");
            IPAddress addr;
            if (IPAddress.TryParse(host, out addr))
            {
                _traceLogger.Debug("[Trace] Exit CheckHost()");
                return true;
            }
            _traceLogger.Debug("[Trace] Exit CheckHost()");
            return false;
        }
        #region public
        /// <summary>
        /// サーバへのレスポンスタイムアウト
        /// デフォルト:10秒
        /// </summary>
        public int Timeout
        {
            get
            {
                _traceLogger.Debug("[Trace] Enter get_Timeout");
                _traceLogger.Debug("[Trace] Exit get_Timeout");
                return _timeout;
            }
            // Zero and negative values are ignored and the previous timeout is kept.
            set
            {
                _traceLogger.Debug("[Trace] Enter set_Timeout");
                if (value > 0)
                {
                    _timeout = value;
                }
                _traceLogger.Debug("[Trace] Exit set_Timeout");
            }
        }

        /// <summary>
        /// Built only from local settings; fields missing from information.config come back null.
        /// </summary>
        public Information GetMyInfo()
        {
            _traceLogger.Debug("[Trace] Enter GetMyInfo()");
            Information info = new Information();

            info.Name = _settings.Name;
            info.Type = _settings.Type;
            info.Description = _settings.Description;
            info.Version = _settings.Version;
            _traceLogger.Debug("[Trace] Exit GetMyInfo()");
            return info;
        }

        /// <summary>
        /// Queries the default port 80.
        /// </summary>
        public Information GetInfo(string host)
        {
            _traceLogger.Debug("[Trace] Enter GetInfo()");
            Information info = GetInfo(host, PORT);
            _traceLogger.Debug("[Trace] Exit GetInfo()");
            return info;
        }

        public Information GetInfo(string host, int port)
        {
            _traceLogger.Debug("[Trace] Enter GetInfo()");
            if (!CheckHost(host))
            {
                _traceLogger.Debug("[Trace] Exit GetLicense()");
                return null;
            }
            HttpClient httpClient = new HttpClient();
            httpClient.Timeout = Timeout;
            string xml = httpClient.Get("http://" + host + ":" + port + Url.INFORMATION);

            if (xml == null)
            {
                _traceLogger.Debug("[Trace] Exit GetInfo()");
                return null;
            }
            Information info = null;

            try
            {
                XDocument doc = XDocument.Parse(xml);

                info = new Information(doc);
            }
            catch
            {
                _traceLogger.Debug("[Trace] Exit GetInfo()");
                return null;
            }
            _traceLogger.Debug("[Trace] Exit GetInfo()");
            return info;
        }

        /// <summary>
        /// Builds a License holding only the code from the local license manager.
        /// </summary>
        public License GetMyLicence()
        {
            _traceLogger.Debug("[Trace] Enter GetMyLicence()");
            License license = new License();
            license.LicenseCode = GetLicenseCode();
            _traceLogger.Debug("[Trace] Exit GetMyLicence()");
            return license;
        }

        private string GetLicenseCode()
        {
            _traceLogger.Debug("[Trace] Enter GetLicenseCode()");
            // Initialize is called on every request, before the code is read.
            GarnovoLicenseManager.Initialize();
            string license = GarnovoLicenseManager.GetRemoteLicenseCode();
            _traceLogger.Debug("[Trace] Exit GetLicenseCode()");
            return license;
        }

        public License GetLicense(string host)
        {
            _traceLogger.Debug("[Trace] Enter GetLicense()");
            License license = GetLicense(host, PORT);
            _traceLogger.Debug("[Trace] Exit GetLicense()");
            return license;
        }

        /// <summary>
        /// Same request pattern as GetInfo, but against Url.LICENSE and parsed into a License; any
        /// failure gives null.
        /// </summary>
        public License GetLicense(string host, int port)
        {
            _traceLogger.Debug("[Trace] Enter GetLicense()");
            if (!CheckHost(host))
            {
                _traceLogger.Debug("[Trace] Exit GetLicense()");
                return null;
            }
            HttpClient httpClient = new HttpClient();
            httpClient.Timeout = Timeout;
            string xml = httpClient.Get("http://" + host + ":" + port + Url.LICENSE);

            if (xml == null)
            {
                _traceLogger.Debug("[Trace] Exit GetLicense()");
                return null;
            }
            License license = null;

            try
            {
                XDocument doc = XDocument.Parse(xml);

                license = new License(doc);
            }
            catch
            {
                _traceLogger.Debug("[Trace] Exit GetLicense()");
                return null;
            }
            _traceLogger.Debug("[Trace] Exit GetLicense()");
            return license;
        }


        /// <summary>
        /// Builds a fresh Transports object from the settings list on each call, so callers can
        /// change it without affecting the settings.
        /// </summary>
        public Transports GetMyTransports()
        {
            _traceLogger.Debug("[Trace] Enter GetMyTransports()");

            Transports transports = new Transports();

            foreach (Transport transport in _settings.Transports)
            {
                transports.AddTransport(transport);
            }
            _traceLogger.Debug("[Trace] Exit GetMyTransports()");
            return transports;
        }

        public Transports GetTransports(string host)
        {
            _traceLogger.Debug("[Trace] Enter GetTransports()");
            Transports transports = GetTransports(host, PORT);
            _traceLogger.Debug("[Trace] Exit GetTransports()");
            return transports;
        }

        /// <summary>
        /// Same request pattern as GetInfo, but against Url.TRANSPORTS and parsed into Transports;
        /// any failure gives null.
        /// </summary>
        public Transports GetTransports(string host, int port)
        {
            _traceLogger.Debug("[Trace] Enter GetTransports()");
            if (!CheckHost(host))
            {
                _traceLogger.Debug("[Trace] Exit GetLicense()");
                return null;
            }
            HttpClient httpClient = new HttpClient();
            httpClient.Timeout = Timeout;
            string xml = httpClient.Get("http://" + host + ":" + port + Url.TRANSPORTS);

            if (xml == null)
            {
                _traceLogger.Debug("[Trace] Exit GetTransports()");
                return null;
            }
            Transports transports = null;

            try
            {
                XDocument doc = XDocument.Parse(xml);

                transports = new Transports(doc);
            }
            catch
            {
                _traceLogger.Debug("[Trace] Exit GetTransports()");
                return null;
            }
            _traceLogger.Debug("[Trace] Exit GetTransports()");
            return transports;
        }
        #endregion
    }
}

/*
 * Holds an ordered list of Transport entries, each a protocol and a port. The entries are parsed
 * from the transport children of a transports root element or added one by one. ToXml writes them
 * back in list order through each Transport's own ToXml.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using Logger = Garnovo.IwbNetworkChecker.Logger;

namespace Garnovo.Remote.Info
{
  public class Transports
  {
    private const string LOCAL_NAME = "transports";
    private static readonly Logger _traceLogger = new Logger(typeof(Transports).Name);
    private static readonly XNamespace _ns = Namespace.IwbInfo;

    private List<Transport> _transports = new List<Transport>();

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public Transports()
    {
      _traceLogger.Debug("[Trace] Enter Transports()");
      _traceLogger.Debug("[Trace] Exit Transports()");
    }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public Transports(XDocument document)
    {
      _traceLogger.Debug("[Trace] Enter Transports()");
      if (document == null) {
        _traceLogger.Debug("[Trace] Exit Transports()");
        return;
      }
      XPathNavigator pathNavigator = document.CreateNavigator();
      // A null document or a root with another name leaves the list empty.
      if (pathNavigator.MoveToChild(Transports.LOCAL_NAME, _ns.ToString())) {
        XmlNamespaceManager namespaceManager = new XmlNamespaceManager(pathNavigator.NameTable);
        namespaceManager.AddNamespace("p", _ns.ToString());
        XPathNodeIterator iterator = pathNavigator.Select("p:transport", namespaceManager);
        while (iterator.
            MoveNext()) {
          Transport transport = new Transport();
          // A protocol attribute that is unrecognised or missing becomes Protocol.Undefined,
          // because GetAttribute returns an empty string when the attribute is absent.
          transport.Protocol = EnumFactory.GetProtocol(iterator.Current.GetAttribute("protocol", ""));
          // A missing or non-numeric port attribute makes int.Parse throw FormatException, so one
          // bad entry makes the whole constructor fail.
          transport.Port = int.Parse(iterator.Current.GetAttribute("port", ""));
          this._transports.Add(transport);
        }
      }
      _traceLogger.Debug("[Trace] Exit Transports()");
    }

    public List<Transport> GetTransports()
    {
      _traceLogger.Debug("[Trace] Enter GetTransports()");
      _traceLogger.Debug("[Trace] Exit GetTransports()");
      // Returns the live list, not a copy, so a caller's changes show up in later ToXml output.
      return _transports;
    }

    public void AddTransport(Transport transport)
    {
      _traceLogger.Debug("[Trace] Enter AddTransport()");
      this._transports.Add(transport);
      _traceLogger.Debug("[Trace] Exit AddTransport()");
    }

    public XElement ToXml()
    {
      _traceLogger.Debug("[Trace] Enter ToXml()");
      // local-name
      XElement result = new XElement(_ns + Transports.LOCAL_NAME);
      foreach (Transport item in _transports) {
        result.Add(item.ToXml());
      }
      _traceLogger.Debug("[Trace] Exit ToXml()");
      return result;
    }
  }
}

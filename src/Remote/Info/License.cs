/*
 * Models a licence record holding one licence code, read from and written to a license element in
 * the shared namespace, following the same constructor and ToXml pattern as Information.
 */
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using Logger = Garnovo.IwbNetworkChecker.Logger;

namespace Garnovo.Remote.Info
{
  public class License
  {
    private const string LOCAL_NAME = "license";
    private static readonly Logger _traceLogger = new Logger(typeof(License).Name);
    private static readonly XNamespace _ns = Namespace.IwbInfo;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public License()
    {
      _traceLogger.Debug("[Trace] Enter License()");
      _traceLogger.Debug("[Trace] Exit License()");
    }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public License(XDocument document)
    {
      _traceLogger.Debug("[Trace] Enter License()");
      if (document == null) {
        _traceLogger.Debug("[Trace] Exit License()");
        return;
      }
      XPathNavigator pathNavigator = document.CreateNavigator();
      // Only a root element named license in this namespace is read; a null document or any other
      // root leaves LicenseCode null.
      if (pathNavigator.MoveToChild(License.LOCAL_NAME, _ns.ToString())) {
        XPathNavigator node;
        XmlNamespaceManager namespaceManager = new XmlNamespaceManager(pathNavigator.NameTable);
        namespaceManager.AddNamespace("p", _ns.ToString());
        node = pathNavigator.SelectSingleNode("p:license-code", namespaceManager);
        // A missing license-code element makes node null, so reading Value throws.
        this.LicenseCode = node.Value;
      }
      _traceLogger.Debug("[Trace] Exit License()");
    }

    public string LicenseCode { get; set; }

    public XElement ToXml()
    {
      _traceLogger.Debug("[Trace] Enter ToXml()");
      // local-name
      XElement result = new XElement(_ns + License.LOCAL_NAME);
      // license-code
      XElement child = new XElement(_ns + "license-code");
      // A null code is written as an empty element, which reads back as an empty string.
      if (this.LicenseCode != null) {
        child.Value = this.LicenseCode;
      }
      result.Add(child);
      _traceLogger.Debug("[Trace] Exit ToXml()");
      return result;
    }
  }
}

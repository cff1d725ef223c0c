/*
 * Models a device information record of name, type, description and version, read from and written
 * to an information element in the shared namespace. The document constructor fills the four
 * properties from the root element. ToXml builds the same shape, so its output can be read back.
 */
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using Logger = Garnovo.IwbNetworkChecker.Logger;

namespace Garnovo.Remote.Info
{
  public class Information
  {
    private const string LOCAL_NAME = "information";
    private static readonly Logger _traceLogger = new Logger(typeof(Information).Name);
    private static readonly XNamespace _ns = Namespace.IwbInfo;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public Information()
    {
      _traceLogger.Debug("[Trace] Enter Info()");
      _traceLogger.Debug("[Trace] Exit Info()");
    }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public Information(XDocument document)
    {
      _traceLogger.Debug("[Trace] Enter Info()");
      // A null document leaves every property null.
      if (document == null) {
        _traceLogger.Debug("[Trace] Exit Info()");
        return;
      }
      XPathNavigator pathNavigator = document.CreateNavigator();
      // MoveToChild from the document root only succeeds when the root element is information in
      // this namespace; otherwise all properties stay null.
      if (pathNavigator.MoveToChild(Information.LOCAL_NAME, _ns.ToString())) {
        XPathNavigator node;
        XmlNamespaceManager namespaceManager = new XmlNamespaceManager(pathNavigator.NameTable);
        namespaceManager.AddNamespace("p", _ns.ToString());
        node = pathNavigator.SelectSingleNode("p:name", namespaceManager);
        // Each child must exist: SelectSingleNode returns null for a missing element, and reading
        // Value then throws NullReferenceException.
        this.Name = node.Value;
        node = pathNavigator.SelectSingleNode("p:type", namespaceManager);
        this.Type = node.Value;
        node = pathNavigator.SelectSingleNode("p:description", namespaceManager);
        this.Description = node.Value;
        node = pathNavigator.SelectSingleNode("p:version", namespaceManager);
        this.Version = node.Value;
      }
      _traceLogger.Debug("[Trace] Exit Info()");
    }

    public string Name { get; set; }

    public string Type { get; set; }

    public string Description { get; set; }

    public string Version { get; set; }

    public XElement ToXml()
    {
      _traceLogger.Debug("[Trace] Enter ToXml()");
      // local-name
      XElement result = new XElement(_ns + Information.LOCAL_NAME);
      // name
      XElement child = new XElement(_ns + "name");
      // A null property still yields an empty element, so the output always has all four children
      // in this order; when read back, such a property becomes an empty string rather than null.
      if (this.Name != null) {
        child.Value = this.Name;
      }
      result.Add(child);
      // type
      child = new XElement(_ns + "type");
      if (this.Type != null) {
        child.Value = this.Type;
      }
      result.Add(child);
      // description
      child = new XElement(_ns + "description");
      if (this.Description != null) {
        child.Value = this.Description;
      }
      result.Add(child);
      // version
      child = new XElement(_ns + "version");
      if (this.Version != null) {
        child.Value = this.Version;
      }
      result.Add(child);
      _traceLogger.Debug("[Trace] Exit ToXml()");
      return result;
    }
  }
}

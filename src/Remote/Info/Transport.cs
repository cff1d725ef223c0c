/*
 * Represents one protocol and port pair and writes it as a transport element with protocol and
 * port attributes, the form that Transports reads back.
 */
using System.Xml.Linq;
using Logger = Garnovo.IwbNetworkChecker.Logger;

namespace Garnovo.Remote.Info
{
  public class Transport
  {
    private const string LOCAL_NAME = "transport";
    private static readonly Logger _traceLogger = new Logger(typeof(Transport).Name);
    private static readonly XNamespace _ns = Namespace.IwbInfo;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public Transport()
    {
      _traceLogger.Debug("[Trace] Enter Transport()");
      _traceLogger.Debug("[Trace] Exit Transport()");
    }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public Transport(Protocol protocol, int port)
    {
      _traceLogger.Debug("[Trace] Enter Transport()");
      this.Protocol = protocol;
      this.Port = port;
      _traceLogger.Debug("[Trace] Exit Transport()");
    }

    public Protocol Protocol { get; set; }

    public int Port { get; set; }

    public XElement ToXml()
    {
      _traceLogger.Debug("[Trace] Enter ToXml()");
      // local-name
      XElement result = new XElement(_ns + Transport.LOCAL_NAME);
      // The protocol attribute comes from GetProtocolStr, which gives an upper-case name, or an
      // empty string for negative enum values.
      result.SetAttributeValue("protocol", EnumFactory.GetProtocolStr(this.Protocol));
      result.SetAttributeValue("port", this.Port);
      _traceLogger.Debug("[Trace] Exit ToXml()");
      return result;
    }

    public override string ToString()
    {
      _traceLogger.Debug("[Trace] Enter ToString()");
      _traceLogger.Debug("[Trace] Exit ToString()");
      // For a protocol with a negative value and port 80, this returns a leading space followed by
      // 80, because GetProtocolStr gives an empty string.
      return EnumFactory.GetProtocolStr(this.Protocol) + " " + this.Port;
    }
  }
}

/*
 * Converts between protocol attribute text and the Protocol enum.
 */
using Logger = Garnovo.IwbNetworkChecker.Logger;

namespace Garnovo.Remote.Info
{
  internal static class EnumFactory
	{
    private static readonly Logger _traceLogger = new Logger(typeof(EnumFactory).Name);

    internal static Remote.Info.Protocol GetProtocol(string protocol)
    {
      _traceLogger.Debug("[Trace] Enter GetProtocol()");
      // Normalises case, so "tCP" becomes "Tcp" before the case-sensitive Enum.TryParse. An empty
      // string stays empty and fails the parse. Enum.TryParse also accepts numeric text, so a
      // digit string yields that number as a Protocol.
      protocol = (protocol.Length > 0) ? char.ToUpper(protocol[0]) + protocol.Substring(1).ToLower() : "";
      Protocol result;
      if (System.Enum.TryParse(protocol, out result)) {
        _traceLogger.Debug("[Trace] Exit GetProtocol()");
        return result;
      }
      _traceLogger.Debug("[Trace] Exit GetProtocol()");
      return Info.Protocol.Undefined;
    }

    internal static string GetProtocolStr(Protocol protocol)
    {
      _traceLogger.Debug("[Trace] Enter GetProtocolStr()");
      // Negative enum values map to an empty string.
      if (protocol >= 0) {
        _traceLogger.Debug("[Trace] Exit GetProtocolStr()");
        return protocol.ToString().ToUpper();
      }
      _traceLogger.Debug("[Trace] Exit GetProtocolStr()");
      return "";
    }
  }
}

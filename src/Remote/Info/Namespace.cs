/*
 * Holds the XML namespace used by every info model element.
 */
using System.Xml.Linq;

namespace Garnovo.Remote.Info
{
  internal static class Namespace
  {
    public static readonly XNamespace IwbInfo = "http://www.vendor.example/xmlns/iwb/info";
  }
}

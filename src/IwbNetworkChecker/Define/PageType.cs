/*
 * Page identifiers; P06Result passes Result when it updates the footer buttons.
 */
namespace Garnovo.IwbNetworkChecker.Define
{
    public enum PageType : uint
    {
        Information = 0,
        SelectSite = 1,
        InputIpAddress = 2,
        ShowIpAddress = 3,
        Running1 = 4,
        Running2 = 5,
        Result = 6,
    }
}

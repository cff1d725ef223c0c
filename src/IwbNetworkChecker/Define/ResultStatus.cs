/*
 * Result grades; P06Result maps each to its own result image.
 */
namespace Garnovo.IwbNetworkChecker.Define
{
    public enum ResultStatus : int
    {
        Fine,
        Good,
        Soso,
        Bad,
    }
}

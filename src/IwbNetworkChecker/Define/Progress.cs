/*
 * Numbers the screen steps in order, from Select at 0 to Result at 4.
 */
namespace Garnovo.IwbNetworkChecker.Define
{
    public enum Progress : uint
    {
        Select = 0,
        Prepare = 1,
        Session = 2,
        MeasureBand = 3,
        Result = 4,
    }
}

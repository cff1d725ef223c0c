/*
 * Four progress steps stored as unsigned values zero to three.
 */
namespace Garnovo.IwbNetworkChecker.Define
{
    public enum ProcessProgress : uint
    {
        P0th = 0,
        P1st = 1,
        P2nd = 2,
        PFin = 3,
    }
}

/*
 * Job states stored as unsigned values, Prepare through Failed, zero to three.
 */
namespace Garnovo.IwbNetworkChecker.Define
{
    public enum JobStatus : uint
    {
        Prepare = 0,
        Running = 1,
        Finished = 2,
        Failed = 3,
    }
}

/*
 * Named port numbers; each member's value is the port number itself.
 */
namespace Garnovo.IwbNetworkChecker.Define
{
    public enum TargetPort : int
    {
        Version = 80,
        Information = 50000,
        ImageSend = 50001,
        ImageReceive = 50002,
        Message = 61616,
    }
}

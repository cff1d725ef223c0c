/*
 * Server, Client or Nil role, stored as unsigned values zero to two.
 */
namespace Garnovo.IwbNetworkChecker.Define
{
    public enum Role : uint
    {
        Server = 0,
        Client = 1,
        Nil = 2,
    }
}

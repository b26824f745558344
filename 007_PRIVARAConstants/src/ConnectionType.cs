/*
 * Names the kinds of connection: login, merge, import, rules and transfer.
 */
namespace PRIVARA.Constants
{
    public enum ConnectionType
    {
        Login,
        Merge,
        Import,
        Rules,
        Transfer
    };
}

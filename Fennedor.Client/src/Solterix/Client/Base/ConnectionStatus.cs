/*
 * Sign-in state of a BaseClient, set by its sign-in and logout.
 */
namespace Solterix.Client.Base
{
    public enum ConnectionStatus
    {
        NotConnected,
        Connected
    }
}

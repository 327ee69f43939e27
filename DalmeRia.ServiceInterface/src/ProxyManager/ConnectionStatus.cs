/*
 * Outcome of a proxy connection test; only Connected lets settings be applied.
 */
namespace DalmeRia.ServiceInterface.ProxyManager;

public enum ConnectionStatus
{
    Connected,
    NotConnected,
    ProxyAuthenticationRequired
}

/*
 * Proxy choice read by ProxyManager; Host, Port and credentials count only for CustomProxy.
 */
namespace DalmeRia.ServiceInterface.Settings;

public class HttpProxySettings
{
    public HttpProxySettingsType Type { get; set; }

    public string Host { get; set; } = "";

    public int Port { get; set; }

    public string Username { get; set; }

    public string Password { get; set; }
}

/*
 * Lets the process switch HTTP proxies and test a proxy choice before switching. CreateProxy turns
 * an HttpProxySettings into an IWebProxy, and both public methods use it. ApplyProxySettings
 * installs that proxy as HttpClient.DefaultProxy for all later clients that use the default.
 * CheckConnection uses the proxy only in a private handler, so a test never changes the
 * process-wide setting. The test's outcome text is kept in LastErrorMessage, which each check
 * overwrites.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using DalmeRia.ServiceInterface.Settings;
using Solterix.Logging;

namespace DalmeRia.ServiceInterface.ProxyManager;

/// <summary>
/// Applies the HTTP proxy settings to the HTTP calls of the whole process.
/// </summary>
public class ProxyManager : IProxyManager
{
    private static readonly ILogger Log = LogManager.GetLogger(typeof(ProxyManager));

    /// <summary>
    /// The proxy the process started with, taken from the system.
    /// </summary>
    private static readonly IWebProxy SystemProxy = HttpClient.DefaultProxy;

    /// <summary>
    /// Empty after a successful check, otherwise the reason from the most recent CheckConnection
    /// call.
    /// </summary>
    public string LastErrorMessage { get; private set; } = "";

    public void ApplyProxySettings(HttpProxySettings settings, String url)
    {
        var proxy = CreateProxy(settings);
        HttpClient.DefaultProxy = proxy;
        // The url is only used for this log line, which shows whether that address would bypass
        // the proxy or which proxy it would use.
        Log.LogInformation("Proxy settings {Type} applied, {Url} goes through {Proxy}", settings.Type, url,
            proxy.IsBypassed(new Uri(url)) ? "no proxy" : proxy.GetProxy(new Uri(url)));
    }

    public async Task<ConnectionStatus> CheckConnection(HttpProxySettings settings, String url)
    {
        // A new handler per call, so the tested proxy never touches HttpClient.DefaultProxy.
        using var handler = new HttpClientHandler { Proxy = CreateProxy(settings), UseProxy = true };
        using var client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(15) };

        try
        {
            using var response = await client.GetAsync(url);
            // Only status 407 counts as a proxy problem; a 404 or 500 still proves the proxy let
            // the request through.
            if (response.StatusCode == HttpStatusCode.ProxyAuthenticationRequired)
            {
                LastErrorMessage = "Proxy authentication required";
                return ConnectionStatus.ProxyAuthenticationRequired;
            }

            // Any other answer means the server was reached.
            LastErrorMessage = "";
            return ConnectionStatus.Connected;
        }
        catch (Exception e)
        {
            // A timeout after 15 seconds, a DNS failure or a refused connection all end here as
            // NotConnected.
            LastErrorMessage = e.Message;
            Log.LogWarning("Connection check to {Url} failed: {Message}", url, e.Message);
            return ConnectionStatus.NotConnected;
        }
    }

    private static IWebProxy CreateProxy(HttpProxySettings settings)
    {
        switch (settings.Type)
        {
            case HttpProxySettingsType.NoProxy:
                // A proxy without address bypasses every host.
                return new WebProxy();
            case HttpProxySettingsType.CustomProxy:
                var proxy = new WebProxy(settings.Host, settings.Port);
                // With no user name the proxy gets no credentials, and any password is ignored.
                if (!string.IsNullOrEmpty(settings.Username))
                {
                    proxy.Credentials = new NetworkCredential(settings.Username, settings.Password);
                }
                return proxy;
            default:
                return SystemProxy;
        }
    }
}

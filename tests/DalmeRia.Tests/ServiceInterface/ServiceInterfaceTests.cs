/*
 * Tests the service's settings file, the readers for files left by legacy programs, and the proxy
 * manager's connection check. The settings test works in a fresh temporary folder. The legacy test
 * reads the fixtures that TestEnvironment's module initializer writes under a temporary HOME
 * before any test runs. The connection test starts a real local web server that acts both as a
 * target and as a proxy.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using LegacyAccountFile = DalmeRia.ServiceInterface.Migration.LegacyAccountFile;
using LegacyDeviceIdFile = DalmeRia.ServiceInterface.Migration.LegacyDeviceIdFile;
using FennedorOutlookAddinSettingsFile = DalmeRia.ServiceInterface.Migration.FennedorOutlookAddinSettingsFile;
using FennedorWindowsSettingsFile = DalmeRia.ServiceInterface.Migration.FennedorWindowsSettingsFile;
using DalmeRia.ServiceInterface.ProxyManager;
using DalmeRia.ServiceInterface.Settings;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using ServiceStack;
using Xunit;

namespace DalmeRia.Tests.ServiceInterface;

public class ServiceInterfaceTests
{
    [Fact]
    public void SettingsFile_GivesDefaultsAndRoundTrips()
    {
        // The file does not exist yet, so the first SettingsFile must fall back to defaults.
        var fileName = Path.Combine(Directory.CreateTempSubdirectory().FullName, "service.json");

        var settings = new SettingsFile(fileName);
        Assert.Equal(HttpProxySettingsType.SystemDefault, settings.Config.ProxySettings.Type);

        settings.Config.ApiKey = "key";
        settings.Config.ProxySettings = new HttpProxySettings { Type = HttpProxySettingsType.CustomProxy, Host = "proxy", Port = 8080 };
        settings.SaveConfig();

        // A second instance reads from disk, which shows that SaveConfig wrote the values out
        // rather than only keeping them in memory.
        var loaded = new SettingsFile(fileName).Config;
        Assert.Equal("key", loaded.ApiKey);
        Assert.Equal(HttpProxySettingsType.CustomProxy, loaded.ProxySettings.Type);
        Assert.Equal(8080, loaded.ProxySettings.Port);
    }

    [Fact]
    public void LegacyFiles_GiveAccountsProxyAndDeviceId()
    {
        // Single fails unless exactly one account is read from the legacy accounts file.
        var account = LegacyAccountFile.GetAccounts().Single();
        Assert.Equal("old@legacy.example", account.Username);
        Assert.Equal("old-secret", account.GetPassword());

        Assert.True(FennedorOutlookAddinSettingsFile.Exists());
        Assert.False(FennedorWindowsSettingsFile.Exists());
        // The legacy proxy object is mapped onto the current settings type, and its host and port
        // are kept even though the type is NoProxy.
        var proxy = FennedorOutlookAddinSettingsFile.GetSettings().HTTPProxy.ConvertTo<HttpProxySettings>();
        Assert.Equal(HttpProxySettingsType.NoProxy, proxy.Type);
        Assert.Equal("proxy.legacy.example", proxy.Host);
        Assert.Equal(3128, proxy.Port);

        Assert.Equal("legacy-device-42", LegacyDeviceIdFile.GetDeviceId());
    }

    [Fact]
    public async Task CheckConnection_TellsConnectedProxyAuthAndNotConnected()
    {
        // One local server: it answers directly, and as a proxy that wants authentication.
        var app = WebApplication.Create();
        // Port 0 lets the OS pick a free port, and after StartAsync the bound address with its
        // real port is read back from Urls.
        app.Urls.Add("http://127.0.0.1:0");
        app.MapGet("/", () => "ok");
        app.MapGet("/needs-auth", context =>
        {
            context.Response.StatusCode = StatusCodes.Status407ProxyAuthenticationRequired;
            return Task.CompletedTask;
        });
        await app.StartAsync();
        var port = new System.Uri(app.Urls.First()).Port;
        var proxyManager = new ProxyManager();

        Assert.Equal(ConnectionStatus.Connected, await proxyManager.CheckConnection(
            new HttpProxySettings { Type = HttpProxySettingsType.NoProxy }, $"http://127.0.0.1:{port}/"));
        // With the local server as proxy, the request carries the full URL, and the server routes
        // it by its path to the 407 handler; CheckConnection must report that as a proxy
        // authentication demand.
        Assert.Equal(ConnectionStatus.ProxyAuthenticationRequired, await proxyManager.CheckConnection(
            new HttpProxySettings { Type = HttpProxySettingsType.CustomProxy, Host = "127.0.0.1", Port = port }, "http://fennedor.test/needs-auth"));
        // The test expects nothing to listen on the port from CloudServer.FreePort, so the request
        // fails and an error message must be recorded.
        Assert.Equal(ConnectionStatus.NotConnected, await proxyManager.CheckConnection(
            new HttpProxySettings { Type = HttpProxySettingsType.CustomProxy, Host = "127.0.0.1", Port = CloudServer.FreePort() }, $"http://127.0.0.1:{port}/"));
        Assert.NotEmpty(proxyManager.LastErrorMessage);

        await app.StopAsync();
    }
}

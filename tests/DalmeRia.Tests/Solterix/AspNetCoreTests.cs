/*
 * Tests the Solterix ASP.NET Core helpers: serving a single-page app and static files with their
 * cache headers, writing a pid file, resolving paths and reading the environment name. xUnit
 * builds a new instance for each test, so every test gets its own temporary folder, and Dispose
 * deletes it recursively afterwards. The serving tests use StartServer, which runs an in-memory
 * test server; its client sends requests straight to the pipeline without a network socket.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Solterix.AspNetCore;
using Solterix.NetCore;
using Xunit;

namespace DalmeRia.Tests.Solterix;

public class AspNetCoreTests : IDisposable
{
    private readonly string _dir = Directory.CreateTempSubdirectory().FullName;

    public void Dispose() => Directory.Delete(_dir, true);

    /// <summary>
    /// Creates any missing parent folders, so nested paths such as js/app.js can be written in one
    /// call.
    /// </summary>
    private string WriteFile(string relativePath, string content)
    {
        var path = Path.Combine(_dir, relativePath);
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.WriteAllText(path, content);
        return path;
    }

    private static async Task<HttpClient> StartServer(Action<IApplicationBuilder> configure)
    {
        var host = await new HostBuilder()
            .ConfigureWebHost(web => web.UseTestServer().Configure(configure))
            .StartAsync();
        return host.GetTestClient();
    }

    [Fact]
    public async Task AddQuasarApplication_ServesTheSpaWithItsCacheHeaders()
    {
        WriteFile("index.html", "<html>spa</html>");
        WriteFile("js/app.js", "app()");
        // The app is mounted under /ui, so every request path below keeps that prefix.
        var client = await StartServer(app => app.AddQuasarApplication(_dir, "/ui"));

        var script = await client.GetAsync("/ui/js/app.js");
        Assert.Equal("app()", await script.Content.ReadAsStringAsync());
        // A real asset file is served with a max-age of one year.
        Assert.Equal(TimeSpan.FromDays(365), script.Headers.CacheControl!.MaxAge);

        // No file matches this path, so index.html is served instead to let client-side routing
        // handle it, with max-age zero so the page is fetched again each time.
        var deepLink = await client.GetAsync("/ui/mails/42");
        Assert.Equal("<html>spa</html>", await deepLink.Content.ReadAsStringAsync());
        Assert.Equal(TimeSpan.Zero, deepLink.Headers.CacheControl!.MaxAge);
    }

    [Fact]
    public async Task AddStaticFiles_ServesFilesWithoutCaching()
    {
        WriteFile("docs/readme.txt", "read me");
        var client = await StartServer(app => app.AddStaticFiles(Path.Combine(_dir, "docs"), "/docs"));

        var response = await client.GetAsync("/docs/readme.txt");

        Assert.Equal("read me", await response.Content.ReadAsStringAsync());
        Assert.Equal(TimeSpan.Zero, response.Headers.CacheControl!.MaxAge);
    }

    [Fact]
    public void WritePidFile_WritesTheProcessIdOnlyIntoAnExistingFolder()
    {
        var pidFile = Path.Combine(_dir, "service.pid");
        var missingFolderFile = Path.Combine(_dir, "missing", "service.pid");

        AppService.WritePidFile(Configuration(pidFile));
        // The parent folder of this path is missing, so this call must write nothing and must not
        // throw.
        AppService.WritePidFile(Configuration(missingFolderFile));

        Assert.Equal(Process.GetCurrentProcess().Id.ToString(), File.ReadAllText(pidFile).Trim());
        Assert.False(File.Exists(missingFolderFile));
    }

    /// <summary>
    /// WritePidFile takes its target path from the App:PidFile key, given here through in-memory
    /// configuration.
    /// </summary>
    private static IConfiguration Configuration(string pidFile) => new ConfigurationBuilder()
        .AddInMemoryCollection(new Dictionary<string, string?> { ["App:PidFile"] = pidFile })
        .Build();

    [Fact]
    public void ResolveAbsolutePath_ResolvesRelativePathsAgainstTheBinaryFolder()
    {
        // A relative path is joined to BinPath, while an absolute path comes back unchanged.
        Assert.Equal(Path.Combine(AppService.BinPath, "wwwroot"), AppService.ResolveAbsolutePath("wwwroot"));
        Assert.Equal(_dir, AppService.ResolveAbsolutePath(_dir));
    }

    [Fact]
    public void EnvHelper_ReadsTheAspNetCoreEnvironment()
    {
        var before = Environment.GetEnvironmentVariable("ASPNETCORE_ENVIRONMENT");
        // The variable is process-wide, so its old value is put back in finally even when an
        // assertion fails.
        try
        {
            Environment.SetEnvironmentVariable("ASPNETCORE_ENVIRONMENT", "QA");
            Assert.True(EnvHelper.IsQA());
            Assert.False(EnvHelper.IsProduction());

            // Setting null removes the variable, after which no environment name matches.
            Environment.SetEnvironmentVariable("ASPNETCORE_ENVIRONMENT", null);
            Assert.False(EnvHelper.IsEnvironment("QA"));
        }
        finally
        {
            Environment.SetEnvironmentVariable("ASPNETCORE_ENVIRONMENT", before);
        }
    }
}

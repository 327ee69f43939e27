/*
 * Adds configuration sources while the web host is built, then logs every resulting key. Later
 * sources win over earlier ones: first two optional JSON files under config/ beside the
 * executable, then CONF_-prefixed environment variables, then command-line arguments. The dump
 * builds its own snapshot of all sources registered so far and masks values whose keys look
 * secret.
 */
using System;
using System.Linq;
using System.Reflection;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Solterix.Logging;

[assembly: HostingStartup(typeof(Solterix.NetCore.Modules.ConfigurationInjection))]
namespace Solterix.NetCore.Modules;

public class ConfigurationInjection : IHostingStartup
{
  private static readonly ILogger _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

  public void Configure(IWebHostBuilder builder)
  {
    builder.ConfigureAppConfiguration(Configure);
  }

  private void Configure(WebHostBuilderContext context, IConfigurationBuilder configBuilder)
  {
    var executionDirectory = AppContext.BaseDirectory;

    // Configuration files other than "appsettings.json" or "appsettings.development.json".
    configBuilder.SetBasePath(executionDirectory);
    // Both files are optional, so a missing one is skipped. The Development file comes second and
    // overrides any matching keys.
    configBuilder.AddJsonFile("config/appsettings.json", true);
    configBuilder.AddJsonFile("config/appsettings.Development.json", true);

    // Environment variables have a higher priority. CONF is the prefix that
    // is stripped off when binding (e.g., to mailserver:serverurl)
    configBuilder.AddEnvironmentVariables("CONF_");

    // Arguments from command-line have a higher priority.
    configBuilder.AddCommandLine(Environment.GetCommandLineArgs().Skip(1).ToArray());

    _log.LogDebug("App configuration {ClassName} done", this.GetType().Name);
    DumpConfiguration(configBuilder.Build());
  }

  private void DumpConfiguration(IConfiguration configuration)
  {
    _log.LogDebug("-----------------------------");
    // Null values, such as pure section nodes, are skipped.
    foreach (var kvp in configuration.AsEnumerable().Where(c => c.Value != null).OrderBy(c => c.Key))
    {
      // Keys are left-aligned to 50 characters. Matching is case-insensitive, so "Mail:Password"
      // or "App:ApiKey" would print its value as "***".
      _log.LogDebug($"{kvp.Key,-50}: {(IsSecretKey(kvp.Key) ? "***" : kvp.Value)}");
    }
    _log.LogDebug("-----------------------------");
  }

  private static bool IsSecretKey(string key) =>
    key.Contains("ApiKey", StringComparison.OrdinalIgnoreCase) ||
    key.Contains("Password", StringComparison.OrdinalIgnoreCase) ||
    key.Contains("Secret", StringComparison.OrdinalIgnoreCase);
}

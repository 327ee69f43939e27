/*
 * Installs a Debug-level console Serilog bootstrap logger as the global Log.Logger, optionally
 * tagged with a ServiceName, connects Serilog to the shared LogManager factory, then logs the
 * application name and version from AppService.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Solterix.Logging;
using Serilog;
using Serilog.Core;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace Solterix.NetCore
{
    public static class AppBootstrap
    {
        public static void ApplyServicestackLicense()
        {
            ServiceStack.Licensing.RegisterLicense("YOUR-SERVICESTACK-LICENSE-KEY");
        }

        public static void CreateBootstrapLogger(string? serviceName = null)
        {
            var loggerConfig = new LoggerConfiguration()
                .MinimumLevel.Debug()
                .WriteTo.Console()
                .Enrich.FromLogContext()
                .Enrich.WithThreadId();

            // A null or empty name adds no ServiceName property.
            if (!string.IsNullOrEmpty(serviceName))
            {
                loggerConfig.Enrich.WithProperty("ServiceName", serviceName);
            }

            // CreateBootstrapLogger yields a reloadable logger that the host can later
            // reconfigure.
            Log.Logger = loggerConfig.CreateBootstrapLogger();
            LogManager.Factory.AddSerilog(); // Add Serilog to the LoggerFactory

            LogServiceVersion();
        }

        private static void LogServiceVersion()
        {
            Log.Information(AppService.AppName + " - Version: " + AppService.Version);
        }
    }
}

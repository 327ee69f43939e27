/*
 * Prepares the service's settings and registers its core singletons while services are configured,
 * then applies the proxy settings once ServiceStack runs Configure(IAppHost). Registration first
 * marks the desktop service as starting and creates the roaming settings directory. It then
 * migrates the device id and legacy settings when their new files are missing, loads service.json
 * and records the listen URL and bin path in it. Finally it registers the proxy manager, session
 * manager, public key store and mail processor factory. Migration has to happen before
 * service.json is loaded, so that the loaded file already holds any migrated proxy values.
 */
using System;
using System.IO;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Fennedor.Client;
using Solterix.Logging;
using DalmeRia.ServiceInterface;
using DalmeRia.ServiceInterface.Controller;
using DalmeRia.ServiceInterface.KeyStore;
using DalmeRia.ServiceInterface.MailProcessor;
using DalmeRia.ServiceInterface.Migration;
using DalmeRia.ServiceInterface.ProxyManager;
using DalmeRia.ServiceInterface.Settings;
using DalmeRia.ServiceInterface.Utils;
using ServiceStack;
using DeviceInfo = DalmeRia.ServiceInterface.Utils.DeviceInfo;

[assembly: HostingStartup(typeof(Solterix.NetCore.Modules.ConfigureServices))]
namespace Solterix.NetCore.Modules;

public class ConfigureServices : IHostingStartup, IConfigureAppHost
{
  private static readonly ILogger Log = LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod()?.DeclaringType);

  public void Configure(IWebHostBuilder builder) => builder
    .ConfigureServices(Configure);

  public void Configure(IAppHost appHost)
  {
    // Make sure the proxy settings are applied on start of the server.
    var sp = appHost.GetApplicationServices();
    var configuration = sp.GetRequiredService<IConfiguration>();
    // The same key and default are read again at registration, so the two must be kept in step.
    var fennedorApiUrl = configuration.GetValue("App:FennedorApiEndpoint", "https://api.crypto-service.example");
    var settings = sp.GetRequiredService<IServiceSettingsFile>();
    var proxyManager = sp.GetRequiredService<IProxyManager>();
    proxyManager.ApplyProxySettings(settings.Config.ProxySettings, fennedorApiUrl);
  }

  public void Configure(WebHostBuilderContext context, IServiceCollection services)
  {
    DesktopService.Current.SetState(ServiceState.Starting);

    // Determine settings file. If no settings file exists then make a migration from legacy settings file.
    var settingsDirectory = Path.Combine(AppDataFolder.Roaming, "DalmeRia");
    // This has no effect when the directory already exists.
    Directory.CreateDirectory(settingsDirectory);

    if (!DeviceIdFile.Exists())
    {
      // Device ID does not exist in new location. Migrate.
      MigrateDeviceId();
    }

    var settingsFileName = Path.Combine(settingsDirectory, "service.json");
    
    // MigrateSettings saves the file even when migration fails, so migration is not retried on the
    // next start.
    if (!File.Exists(settingsFileName))
    {
      // Migrate from legacy settings.
      MigrateSettings(settingsFileName);
    }

    // Initialize settings file.
    var settingsFile = new SettingsFile(settingsFileName);
    services.AddSingleton<IServiceSettingsFile>(settingsFile);

    // Save API URL into service settings
    var listenUrl = context.Configuration.GetValue<string>("Kestrel:Endpoints:Http:Url", String.Empty);
    settingsFile.Config.ServiceUrl = listenUrl;
    settingsFile.Config.ServiceBinPath = AppService.BinPath;
    // The file is saved on every start, replacing these two values from the previous run.
    settingsFile.SaveConfig();

    services.AddSingleton<IProxyManager, ProxyManager>();

    var fennedorApiUrl = context.Configuration.GetValue("App:FennedorApiEndpoint", "https://api.crypto-service.example");
    var deviceId = DeviceInfo.GetDeviceId();
    var deviceName = DeviceInfo.GetDeviceName();
    
    // The factory runs on first resolution but captures the values read now. A device counts as
    // trusted only when its id is non-empty.
    services.AddSingleton<IFennedorSessionManager>(_ => new FennedorSessionManager
    {
      ApiUrl = fennedorApiUrl,
      ClientType = "DALMERIA",
      ClientVersion = AppService.Version,
      DeviceId = deviceId,
      DeviceName = deviceName,
      IsTrustedDevice = !String.IsNullOrEmpty(deviceId),
    });

    services.AddSingleton<IPublicKeyStore, PublicKeyStoreCache>();
    services.AddSingleton<IMailProcessorFactory, MailProcessorFactory>();

    Log.LogDebug("ConfigureServices services done.");
  }

  /// <summary>
  /// Legacy files are checked in order and the first existing one wins, even if it holds no proxy
  /// settings, so the second is then ignored.
  /// </summary>
  private static void MigrateSettings(string settingsFileName)
  {
    // Create settings file.
    var settings = new SettingsFile(settingsFileName);

    try
    {
      // Migrate Outlook settings.
      if (FennedorOutlookAddinSettingsFile.Exists())
      {
        var outlook = FennedorOutlookAddinSettingsFile.GetSettings();
        Log.LogInformation("Migrate settings from FENNEDOR for Outlook:");
        // The @ makes Serilog log the settings object's properties rather than its ToString()
        // result.
        Log.LogInformation("{@Settings}", outlook);

        if (outlook.HTTPProxy != null)
        {
          // Copy proxy settings.
          settings.Config.ProxySettings = outlook.HTTPProxy.ConvertTo<HttpProxySettings>();
        }
      }
      // Migrate Windows settings.
      else if (FennedorWindowsSettingsFile.Exists())
      {
        var windows = FennedorWindowsSettingsFile.GetSettings();
        Log.LogInformation("Migrate settings from FENNEDOR for Windows:");
        Log.LogInformation("{@Settings}", windows);

        if (windows.HTTPProxy != null)
        {
          // Copy proxy settings.
          settings.Config.ProxySettings = windows.HTTPProxy.ConvertTo<HttpProxySettings>();
        }
      }
    }
    catch (Exception exp)
    {
      // Errors are logged and swallowed, so start-up continues with whatever was copied before the
      // failure.
      Log.LogError(exp, "Error while migrating legacy settings. {Message}", exp.Message);
    }

    // Save settings file.
    settings.SaveConfig();
  }

  private static void MigrateDeviceId()
  {
    // Without a legacy file nothing is written, so this check repeats on each start until a device
    // id file exists.
    if (LegacyDeviceIdFile.Exists())
    {
      // Migrate from legacy device ID.
      Log.LogInformation("Migrate device id");
      var deviceId = LegacyDeviceIdFile.GetDeviceId();
      DeviceIdFile.SetDeviceId(deviceId);
    }
  }
}

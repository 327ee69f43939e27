/*
 * Registers an in-memory auth repository and a memory cache as singletons while services are
 * configured. When ServiceStack runs Configure(IAppHost), it adds AuthFeature with an API-key
 * provider and a custom provider built from the resolved session manager. It then creates one
 * in-memory user, gives it an API key taken from App:ApiKey or freshly generated, stores that key
 * in the repository and writes its id to the service settings file. Because the repository lives
 * in memory, the user and key are rebuilt on every start.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Solterix.Logging;
using DalmeRia.ServiceInterface.Auth;
using DalmeRia.ServiceInterface.Settings;
using ServiceStack;
using ServiceStack.Auth;
using ServiceStack.Caching;
using ServiceStack.Configuration;

[assembly: HostingStartup(typeof(Solterix.NetCore.Modules.ConfigureAuth))]
namespace Solterix.NetCore.Modules;

public class ConfigureAuth : IHostingStartup, IConfigureAppHost
{
  private static readonly ILogger Log = LogManager.GetLogger(typeof(ConfigureAuth));

  public void Configure(IWebHostBuilder builder) => builder
    .ConfigureServices(Configure);

  public void Configure(IAppHost appHost)
  {
    // Keys work over plain HTTP, and "secret" is the only key type generated.
    var apiKeyAuthProvider = new ApiKeyAuthProvider
    {
      RequireSecureConnection = false,
      KeyTypes = new[] { "secret" },
    };

    var authFeature = new AuthFeature(
      () => new AuthUserSession(),
      new IAuthProvider[]
      {
        apiKeyAuthProvider,
        new DalmeRiaAuthProvider(appHost.Resolve<Fennedor.Client.IFennedorSessionManager>()),
      });

    appHost.Plugins.Add(authFeature);

    CreateInMemoryApiUser(appHost, apiKeyAuthProvider);

    Log.LogDebug("Register AuthFeature done.");
  }

  public void Configure(IServiceCollection services)
  {
    services.AddSingleton<IAuthRepository>(new InMemoryAuthRepository());
    services.AddSingleton<ICacheClient>(new MemoryCacheClient());

    Log.LogDebug("ConfigureAuth done.");
  }

  private void CreateInMemoryApiUser(IAppHost appHost, ApiKeyAuthProvider apiKeyAuthProvider)
  {
    // Create api user.
    var user = new UserAuth { UserName = "api-user" };
    var userAuthRepository = appHost.Resolve<IAuthRepository>();
    // The password is a random GUID that is not kept anywhere.
    var storedUser = userAuthRepository.CreateUserAuth(user, Guid.NewGuid().ToString("D"));

    var apiKey = PrepareApiKey(appHost, apiKeyAuthProvider, storedUser.Id.ToString());

    var settings = appHost.Resolve<IServiceSettingsFile>();
    // The settings file gets the current key written over it on every start.
    settings.Config.ApiKey = apiKey.Id;
    settings.SaveConfig();

    var configuration = appHost.Resolve<IConfiguration>();
    if (configuration.GetValue("Development", false))
    {
      // Development specific initialization.
      Log.LogDebug("Api key: {ApiKey}", apiKey.Id);
    }
  }

  private ApiKey PrepareApiKey(IAppHost appHost, ApiKeyAuthProvider apiKeyAuthProvider, string userAuthId)
  {
    // Get or generate api key. The api key has to be stored into the UI service settings.
    var apiKeyId = appHost.Resolve<IConfiguration>().GetValue("App:ApiKey", "");
    ApiKey apiKey;

    if (string.IsNullOrEmpty(apiKeyId))
    {
      // Generate new api key.
      var apiKeys = apiKeyAuthProvider.GenerateNewApiKeys(userAuthId, "api");
      // One environment ("api") times one key type ("secret") yields exactly one key, so First()
      // takes it.
      apiKey = apiKeys.First();
    }
    else
    {
      // Load api key from settings.
      apiKey = new ApiKey
      {
        Id = apiKeyId,
        KeyType = "secret",
        UserAuthId = userAuthId,
        Environment = "api",
        CreatedDate = DateTime.Now,
      };
    }

    // This cast relies on the registered InMemoryAuthRepository also implementing IManageApiKeys.
    var apiKeyRepo = (IManageApiKeys)appHost.Resolve<IAuthRepository>();
    apiKeyRepo.StoreAll(new[] { apiKey });
    return apiKey;
  }
}

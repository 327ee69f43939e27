/*
 * Registers SignalR with its JSON hub protocol, plus the client RPC support from
 * UseSignalRClientRpc, while host services are configured; the app host maps the hub to /hub.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Solterix.Logging;
using Solterix.SignalR;

[assembly: HostingStartup(typeof(Solterix.NetCore.Modules.ConfigureSignalR))]
namespace Solterix.NetCore.Modules;

public class ConfigureSignalR : IHostingStartup
{
  private static readonly ILogger Log = LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod()?.DeclaringType);

  public void Configure(IWebHostBuilder builder) => builder
    .ConfigureServices(Configure);

  public void Configure(IServiceCollection services)
  {
    services
      .AddSignalR()
      .AddJsonProtocol(options => {});

    services.UseSignalRClientRpc();

    Log.LogDebug("ConfigureSignalR services done.");
  }
}

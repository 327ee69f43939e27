using Microsoft.Extensions.DependencyInjection;
using Solterix.SignalR.ClientRpc;

namespace Solterix.SignalR
{
    public static class ServiceCollectionExtensions
    {
        /// <summary>
        /// Initialize SignalR ClientRpc support. This will enable the <see cref="IClientRpcService"/> service.
        /// </summary>
        public static void UseSignalRClientRpc(this IServiceCollection servicesBuilder)
        {
            // Registered as a singleton so every hub instance and caller shares one active-request
            // table.
            servicesBuilder.AddSingleton<IClientRpcService, ClientRpcService>();
        }
    }
}

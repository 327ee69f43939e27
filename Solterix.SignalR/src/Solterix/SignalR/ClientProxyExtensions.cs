/*
 * Sends typed event data to a client under the name that its type's SignalREventAttribute gives.
 */
using Microsoft.AspNetCore.SignalR;
using System.Threading.Tasks;

namespace Solterix.SignalR
{
    public static class ClientProxyExtensions
    {
        public static Task SendAsync<T>(this IClientProxy clientProxy, T eventData) where T : SignalREventData
        {
            // Throws when the type lacks the attribute.
            var method = SignalREventData.GetEventName(eventData);

            return clientProxy.SendAsync(method, eventData);
        }
    }
}

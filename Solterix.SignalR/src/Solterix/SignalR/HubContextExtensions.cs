/*
 * Broadcasts event data to all clients of a hub, under an explicit name or one from its type's
 * attribute.
 */
using Microsoft.AspNetCore.SignalR;

namespace Solterix.SignalR
{
    public static class HubContextExtensions
    {
        public static void Broadcast<THub, T>(this IHubContext<THub> hubContext, T eventData) where THub : Hub
        {
            // Throws if the type lacks SignalREventAttribute.
            var method = SignalREventData.GetEventName(eventData);

            hubContext.Broadcast(method, eventData);
        }

        public static void Broadcast<THub, T>(this IHubContext<THub> hubContext, string method, T eventData) where THub : Hub
        {
            hubContext.Clients.All.SendAsync(method, eventData);
        }
    }
}

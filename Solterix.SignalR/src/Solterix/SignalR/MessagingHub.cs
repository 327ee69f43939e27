using Microsoft.AspNetCore.SignalR;
using Solterix.SignalR.ClientRpc;
using System;
using System.Text.Json;
using System.Threading.Tasks;

namespace Solterix.SignalR
{
    /// <summary>
    /// Hub that tracks connection ids and forwards client RPC replies to the client RPC service.
    /// </summary>
    public class MessagingHub : Hub, IClientRpcResponseHandler
    {
        private readonly IClientRpcService _clientRpcService;

        /// <summary>
        /// Only a single client is allowed to connect to the hub
        /// </summary>
        public bool SingleClientOnly { get; set; }

        public MessagingHub(IClientRpcService clientRpcService)
        {
            _clientRpcService = clientRpcService;
        }

        public override Task OnConnectedAsync()
        {
            // The shared set holds ids from every hub instance, so once one client is registered
            // any further connection is refused.
            if (SingleClientOnly && SignalRConnections.ConnectedIds.Count > 0)
            {
                throw new Exception("Only one client connection allowed");
            }

            // A connection refused above is never added, so its later disconnect removes nothing.
            SignalRConnections.ConnectedIds.Add(Context.ConnectionId);

            return base.OnConnectedAsync();
        }

        public override Task OnDisconnectedAsync(Exception exception)
        {
            // Removing an id that is not in the set does nothing.
            SignalRConnections.ConnectedIds.Remove(Context.ConnectionId);

            return base.OnDisconnectedAsync(exception);
        }

        /// <summary>
        /// Handle the response from a <see cref="ClientRpcResponse"/>.
        /// See <see cref="ClientRpcRequest"/> and <see cref="ClientRpcResponse"/>
        /// </summary>
        /// <param name="response"></param>
        public void ClientRpcResponse(JsonElement response)
        {
            // Clients reply by invoking this hub method; the reply must carry a requestId
            // property.
            _clientRpcService.HandleResponse(response);
        }
    }
}

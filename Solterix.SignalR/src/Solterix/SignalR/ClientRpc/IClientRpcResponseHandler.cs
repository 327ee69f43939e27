using System.Text.Json;

namespace Solterix.SignalR.ClientRpc
{
    /// <summary>
    /// Interface which determine a <see cref="MessagingHub"/>
    /// </summary>
    public interface IClientRpcResponseHandler
    {
        /// <summary>
        /// Handle client RPC response. See <see cref="SignalREventData"/> when overriding.
        /// </summary>
        /// <param name="response"></param>
        public void ClientRpcResponse(JsonElement response);
    }
}

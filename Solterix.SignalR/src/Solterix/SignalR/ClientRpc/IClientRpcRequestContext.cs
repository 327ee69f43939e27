/*
 * Lets pending requests of any response type receive a raw JSON reply.
 */
using System.Text.Json;

namespace Solterix.SignalR.ClientRpc
{
    internal interface IClientRpcRequestContext
    {
        void OnResponse(JsonElement response);
    }
}

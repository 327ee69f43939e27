namespace Solterix.SignalR.ClientRpc
{
    /// <summary>
    /// Base for RPC replies; RequestId must match the id of the request being answered.
    /// </summary>
    public class ClientRpcResponse : SignalREventData
    {
        /// <summary>
        /// Response request id
        /// </summary>
        public string RequestId { get; set; }
    }
}

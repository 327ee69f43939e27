using System;

namespace Solterix.SignalR.ClientRpc
{
    /// <summary>
    /// Base for RPC requests; every instance gets a new hyphenated GUID id when it is constructed.
    /// </summary>
    public class ClientRpcRequest : SignalREventData
    {
        /// <summary>
        /// Unique request identifier
        /// </summary>
        public string RequestId { get; } = Guid.NewGuid().ToString("D");
    }
}

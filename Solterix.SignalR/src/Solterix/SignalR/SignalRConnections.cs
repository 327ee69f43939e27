using System.Collections.Generic;

namespace Solterix.SignalR
{
    /// <summary>
    /// Process-wide set of connection ids, shared by all hubs and not synchronized.
    /// </summary>
    public static class SignalRConnections
    {
        /// <summary>
        /// Internal connection id list
        /// </summary>
        public static HashSet<string> ConnectedIds = new HashSet<string>();
    }
}

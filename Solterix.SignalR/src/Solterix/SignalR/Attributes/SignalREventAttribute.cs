using System;

namespace Solterix.SignalR.Attributes
{
    /// <summary>
    /// Required on every event type; without it sending throws.
    /// </summary>
    public class SignalREventAttribute : Attribute
    {
        /// <summary>
        /// Custom SignalR Event name
        /// </summary>
        public string Name { get; set; }
    }
}

using Solterix.SignalR.Attributes;
using System;
using System.Linq;
using System.Reflection;

namespace Solterix.SignalR
{
    /// <summary>
    /// General event data
    /// </summary>
    public class SignalREventData
    {
        /// <summary>
        /// Get the SignalR event name based on the <paramref name="eventData"/> type object. 
        /// </summary>
        /// <param name="eventData"></param>
        /// <returns></returns>
        public static string GetEventName(object eventData)
        {
            // Uses the runtime type, so a derived type needs its own attribute.
            var messageType = eventData.GetType();

            // Only an attribute on the type itself or inherited from a base counts; the first one
            // found is used.
            var customEventAttribute = messageType.GetCustomAttributes(typeof(SignalREventAttribute)).FirstOrDefault() as SignalREventAttribute;
            if (customEventAttribute == null)
            {
                throw new Exception("Missing SignalREventAttribute");
            }

            // A null attribute Name falls back to the class name, for example PingRequest.
            return customEventAttribute.Name ?? messageType.Name;
        }
    }
}

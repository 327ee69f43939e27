/*
 * POSTs a push notification token with app name, service type, previous token, device info and
 * accounts, and expects no reply body.
 */
using ServiceStack;
using System.Collections.Generic;

namespace Fennedor.Client
{
    [Route("/push-notification/register", "POST")]
    public class RegisterPushNotificationTokenRequest : IReturnVoid
    {
        /// <summary>
        /// Accounts starts empty, so callers can add entries without creating the list.
        /// </summary>
        public RegisterPushNotificationTokenRequest()
        {
            Accounts=new List<PushNotificationAccount>();
        }

        public virtual string AppName { get; set; }
        public virtual string ServiceType { get; set; }
        public virtual string Token { get; set; }
        public virtual string OldToken { get; set; }
        public virtual DeviceInfo DeviceInfo { get; set; }
        public virtual List<PushNotificationAccount> Accounts { get; set; }
    }
}

/*
 * POSTs UserAddress to report a lost two-factor device.
 */
using ServiceStack;

namespace Fennedor.Client
{
    [Route("/account/2fa/lost-device", "POST")]
    public class RegisterLost2FADevice : IReturn<EmptyResponse>
    {
        public virtual string UserAddress { get; set; }
    }
}

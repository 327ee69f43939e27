/*
 * Two-factor contracts that list trusted devices, enable 2FA with a code, and disable it. Enabling
 * and disabling return no body.
 */
using System.Collections.Generic;


using ServiceStack;

namespace Fennedor.Client
{
    [Route("/account/2fa/trusteddevices", "GET")]
    public class Get2FATrustedDevicesRequest : IReturn<IList<TrustedDevice>>
    {
    }

    [Route("/account/2fa/enable", "POST")]
    public class EnableTwoFactorAuthenticationRequest : IReturnVoid
    {
        /// <summary>
        /// Code is not in the route, so it is sent in the POST body.
        /// </summary>
        public virtual string Code { get; set; }
    }

    [Route("/account/2fa/disable", "POST")]
    public class DisableTwoFactorAuthenticationRequest : IReturnVoid
    {
    }
}

/*
 * DELETEs the trusted device DeviceId from the two-factor settings; DeviceId is not part of the
 * path.
 */
using ServiceStack;

namespace Fennedor.Client
{
    [Route("/account/2fa/trusteddevices", "DELETE")]
    public class Remove2FATrustedDeviceRequest : IReturnVoid
    {
        public virtual string DeviceId { get; set; }
    }
}

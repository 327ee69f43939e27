/*
 * POSTs an address, registration token, password hash and keys to reset a password, and expects no
 * reply body.
 */
using ServiceStack;

namespace Fennedor.Client
{
    [Route("/account/reset-password", "POST")]
    public class ResetPasswordRequest : IReturnVoid
    {
        public virtual string Address { get; set; }
        public virtual string RegistrationToken { get; set; }
        public virtual string PasswordHash { get; set; }

        public virtual Keys Keys { get; set; }
    }
}

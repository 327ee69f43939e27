/*
 * POSTs an address to start a password reset.
 */
using ServiceStack;

namespace Fennedor.Client
{
    [Route("/account/request-password-reset", "POST")]
    public class RequestPasswordResetRequest : IReturnVoid
    {
        public virtual string Address { get; set; }
    }
}

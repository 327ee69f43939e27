/*
 * POSTs an address for registration; the reply carries a PIN and a token.
 */
using ServiceStack;

namespace Fennedor.Client
{
    [Route("/registration/register", "POST")]
    public class RegisterAddressRequest : IReturn<RegisterAddressResponse>
    {
        public virtual string Address { get; set; }
    }
}

/*
 * PUT on the lost-device route, identified by TokenId.
 */
using ServiceStack;

namespace Fennedor.Client
{
    [Route("/account/2fa/lost-device", "PUT")]
    public class RemoveLost2FA : IReturn<EmptyResponse>
    {
        public virtual string TokenId { get; set; }
    }
}

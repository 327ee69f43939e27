/*
 * DELETEs customer manager UserAddress from partner PartnerId; only PartnerId fills the path.
 */
using ServiceStack;

namespace Fennedor.Client
{
    [Route("/partner/{PartnerId}/customer-managers", "DELETE")]
    public class RemoveCustomerManager : IReturn<EmptyResponse>
    {
        public virtual string PartnerId { get; set; }

        public virtual string UserAddress { get; set; }
    }
}

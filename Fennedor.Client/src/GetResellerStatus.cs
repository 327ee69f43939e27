/*
 * Fetches the reseller linked to organization OrganizationId, which fills the path.
 */
using ServiceStack;

namespace Fennedor.Client
{
    [Route("/organization/{OrganizationId}/reseller", "GET")]
    public class GetResellerStatus : IReturn<GetResellerStatusResponse>
    {
        public virtual string OrganizationId { get; set; }
    }
}

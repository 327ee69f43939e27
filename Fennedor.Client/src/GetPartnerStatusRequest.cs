/*
 * Backend GET of the partner-status request for organization OrganizationId, which fills the path.
 */
using ServiceStack;

namespace Fennedor.Client
{
    [Route("/backend/partners/requests/{OrganizationId}", "GET")]
    public class GetPartnerStatusRequest : IReturn<GetPartnerStatusRequestResponse>
    {
        public virtual string OrganizationId { get; set; }
    }
}

/*
 * Backend POST that rejects the partner-status request of organization OrganizationId.
 */
using ServiceStack;

namespace Fennedor.Client
{
    [Route("/backend/partners/requests/{OrganizationId}/reject", "POST")]
    public class RejectPartnerStatusRequest : IReturn<EmptyResponse>
    {
        public virtual string OrganizationId { get; set; }
    }
}

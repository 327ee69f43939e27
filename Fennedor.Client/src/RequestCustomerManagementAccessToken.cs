/*
 * GET of a customer-management token for organization OrganizationId, which fills the path.
 */
using ServiceStack;

namespace Fennedor.Client
{
    [Route("/customer-management/token/{OrganizationId}", "GET")]
    public class RequestCustomerManagementAccessToken : IReturn<RequestCustomerManagementAccessTokenResponse>
    {
        public virtual string OrganizationId { get; set; }
    }
}

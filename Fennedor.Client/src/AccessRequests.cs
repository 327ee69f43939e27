/*
 * Request contracts for partner status. A backend POST accepts an organization's pending partner
 * request by OrganizationId, and a caller can fetch its own request, which returns a Username or
 * errors in ResponseStatus.
 */
using ServiceStack;

namespace Fennedor.Client
{
    [Route("/backend/partners/requests/{OrganizationId}/accept", "POST")]
    public class AcceptPartnerStatusRequest : IReturn<EmptyResponse>
    {
        public virtual string OrganizationId { get; set; }
    }

    [Route("/partner-status-request", "GET")]
    public class GetMyPartnerStatusRequest : IReturn<GetMyPartnerStatusRequestResponse>
    {
    }

    public class GetMyPartnerStatusRequestResponse
    {
        public virtual string Username { get; set; }

        public virtual ResponseStatus ResponseStatus { get; set; }
    }
}

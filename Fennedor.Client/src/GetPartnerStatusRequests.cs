/*
 * Backend paged listing of all partner-status requests, with no extra filters.
 */
using ServiceStack;

namespace Fennedor.Client
{
    [Route("/backend/partners/requests", "GET")]
    public class GetPartnerStatusRequests : PagingRequest, IReturn<PagingResponse<PartnerStatusRequest>>
    {
    }
}

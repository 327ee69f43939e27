/*
 * Paged listing of partner customers with no parameters beyond paging.
 */
using ServiceStack;

namespace Fennedor.Client
{
    [Route("/partner/customers", "GET")]
    public class GetPartnerCustomers : PagingRequest, IReturn<GetPartnerCustomersResponse>
    {
    }
}

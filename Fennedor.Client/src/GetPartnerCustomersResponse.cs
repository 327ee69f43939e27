/*
 * A page of PartnerCustomer rows plus ServiceStack error status.
 */
using ServiceStack;

namespace Fennedor.Client
{
    public class GetPartnerCustomersResponse : PagingResponse<PartnerCustomer>
    {
        public virtual ResponseStatus ResponseStatus { get; set; }
    }
}

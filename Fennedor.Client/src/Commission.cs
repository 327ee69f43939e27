/*
 * Backend commission contracts on one route: GET pages through all commission entries, and POST
 * adds one.
 */
using ServiceStack;

namespace Fennedor.Client
{
    [Route("/backend/partners/commission", "GET")]
    public class GetAllCommissionEntries : PagingRequest, IReturn<GetAllComissionEntriesResponse>
    {
    }

    public class GetAllComissionEntriesResponse : PagingResponse<CommissionEntry>
    {
        public virtual ResponseStatus ResponseStatus { get; set; }
    }

    /// <summary>
    /// Inherits CommissionEntry, so the entry's fields form the body; the response is also a
    /// CommissionEntry, plus a ResponseStatus.
    /// </summary>
    [Route("/backend/partners/commission", "POST")]
    public class AddCommissionEntry
    : CommissionEntry, IReturn<AddCommissionEntryResponse>
    {
    }

    public class AddCommissionEntryResponse
    : CommissionEntry
    {
        public virtual ResponseStatus ResponseStatus { get; set; }
    }
}

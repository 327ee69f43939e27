/*
 * Settable implementation of IListRequestContext that PagedListRequest builds before calling
 * GenericPagination.Paginate.
 */
using ServiceStack;

namespace DalmeRia.ServiceModel.Pagination
{
    public class ListRequestContext : IListRequestContext
    {
        public string Filter { get; set; }
        public ISortInfo SortInfo { get; set; }
        public IPagingInfo PagingInfo { get; set; }
    }
}

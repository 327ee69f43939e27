/*
 * Read-only inputs that GenericPagination.Paginate uses to filter, sort and page.
 */
using ServiceStack;

namespace DalmeRia.ServiceModel.Pagination
{
    public interface IListRequestContext
    {
        string Filter { get; }
        ISortInfo SortInfo { get; }
        IPagingInfo PagingInfo { get; }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using ServiceStack;

namespace DalmeRia.ServiceModel.Pagination
{
    /// <summary>
    /// The paged list request.
    /// </summary>
    /// <typeparam name="T">Type of the response item</typeparam>
    public class PagedListRequest<T> : IReturn<PagedListResponse<T>>
    {
        /// <summary>
        /// Gets or sets the filter value. Filter values depend on the response item.
        /// </summary>
        public string Filter { get; set; }

        /// <summary>
        /// Gets or sets the page number. Pages are 1-numbered.
        /// </summary>
        public int Page { get; set; }

        /// <summary>
        /// Gets or sets the rows per page value.
        /// </summary>
        public int RowsPerPage { get; set; }

        /// <summary>
        /// Gets or sets the sorting value. This value is parsed as a JSON list of <see cref="SortInfo"/> instances
        /// that provide (property, direction) pairs.
        /// </summary>
        /// <value>The sort.</value>
        public string Sort { get; set; }

        /// <summary>
        /// Gets the <see cref="PagedListResponse{T}"/> from the given enumerable if it has already a TotalRows value that is different than -1, otherwise it paginates the response and sets the TotalRows value.
        /// </summary>
        /// <param name="items">The items to be processed.</param>
        /// <returns><see cref="PagedListResponse{T}"/></returns>
        public PagedListResponse<T> CreatePagedListResponse(IEnumerable<T> items)
        {
            // The cached TotalRows starts at -1, so the first call paginates. A later call on the
            // same request sees the total and returns the items untouched.
            if (GetPagingInfo().TotalRows < 0)
            {
                items = GenericPagination.Paginate<T>(items, GetListRequestContext());
            }
            // Paginate writes the total into the cached paging info, so Total here is the filtered
            // count and not the page size.
            return new PagedListResponse<T>() { Data = items.ToList(), Total = GetPagingInfo().TotalRows };
        }

        private PagingInfo _pagingInfo;

        private PagingInfo GetPagingInfo()
        {
            if (_pagingInfo == null)
            {
                // Paging info is built once and cached. Descending is true only when Direction is
                // exactly "DESC", which is case-sensitive, unlike the lower-cased "asc" test used
                // for sorting.
                _pagingInfo = new PagingInfo() { Page = Page, RowsPerPage = RowsPerPage, SortBy = GetSortInfo()?.Property, Descending = GetSortInfo()?.Direction == "DESC" };
            }
            return _pagingInfo;
        }

        private SortInfo GetSortInfo()
        {
            // When Sort is null, no sorting is done.
            if (Sort == null)
            {
                return null;
            }

            try
            {
                // Only the first entry of the JSON list is used. Bad JSON is ignored, and the
                // result is simply unsorted.
                return Sort.FromJson<List<SortInfo>>().FirstOrDefault();
            }
            catch
            {
                return null;
            }
        }

        private ListRequestContext GetListRequestContext()
        {
            return new ListRequestContext()
            {
                Filter = this.Filter,
                SortInfo = GetSortInfo(),
                PagingInfo = GetPagingInfo()
            };
        }
    }
}

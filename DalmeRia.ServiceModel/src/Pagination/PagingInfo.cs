/*
 * Mutable IPagingInfo built from the request fields.
 */
using ServiceStack;

namespace DalmeRia.ServiceModel.Pagination
{
    public class PagingInfo : IPagingInfo
    {
        public int? Page { get; set; }
        public int? RowsPerPage { get; set; }
        public string SortBy { get; set; }
        public bool Descending { get; set; }
        /// <summary>
        /// Starts at -1, which PagedListRequest reads as not yet counted, so it runs pagination.
        /// </summary>
        public int TotalRows { get; set; } = -1;
    }
}

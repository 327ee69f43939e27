/*
 * Paging state; TotalRows is settable because pagination writes the count.
 */
namespace DalmeRia.ServiceModel.Pagination
{
    public interface IPagingInfo
    {
        int? Page { get; }
        int? RowsPerPage { get; }
        string SortBy { get; }
        bool Descending { get; }
        int TotalRows { get; set; }
    }
}

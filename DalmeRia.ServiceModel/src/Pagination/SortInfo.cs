/*
 * Sort entry deserialized from the JSON list in PagedListRequest.Sort.
 */
using ServiceStack;

namespace DalmeRia.ServiceModel.Pagination
{
    public class SortInfo : ISortInfo
    {
        public string Property { get; set; }
        public string Direction { get; set; }
    }
}

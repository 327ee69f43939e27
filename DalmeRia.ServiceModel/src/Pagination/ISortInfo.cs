/*
 * One sort key: the property name and its direction text.
 */
using ServiceStack;

namespace DalmeRia.ServiceModel.Pagination
{
    public interface ISortInfo
    {
        string Property { get; }
        string Direction { get; }
    }
}

using System.Collections.Generic;
using System.Linq;
using DalmeRia.ServiceModel.Pagination;
using Xunit;

namespace DalmeRia.Tests.ServiceModel;

public class PaginationTests
{
    public class Item
    {
        public string Name { get; set; }
        public int Size { get; set; }

        /// <summary>
        /// Case-sensitive substring match on Name.
        /// </summary>
        public static IEnumerable<Item> FilterList(IEnumerable<Item> items, string filter) =>
            items.Where(x => x.Name.Contains(filter));
    }

    private static readonly List<Item> Items = new()
    {
        new Item { Name = "alpha", Size = 3 },
        new Item { Name = "beta", Size = 5 },
        new Item { Name = "gamma", Size = 1 },
        new Item { Name = "delta", Size = 4 },
        new Item { Name = "omega", Size = 2 },
    };

    [Fact]
    public void CreatePagedListResponse_FiltersSortsAndPages()
    {
        // Page is 1-based and "size" matches Size, so property names are matched without regard to
        // case. Page 2 with 2 rows skips beta and delta.
        var request = new PagedListRequest<Item>
        {
            Filter = "a",
            Sort = "[{\"Property\":\"size\",\"Direction\":\"desc\"}]",
            Page = 2,
            RowsPerPage = 2,
        };

        var response = request.CreatePagedListResponse(Items);

        // "a" leaves all five; by size descending: beta, delta, alpha, omega, gamma.
        Assert.Equal(5, response.Total);
        Assert.Equal(new[] { "alpha", "omega" }, response.Data.Select(x => x.Name));

        // A page past the end is clamped to the last one; "ASC" sorts ascending.
        request = new PagedListRequest<Item> { Filter = "et", Sort = "[{\"Property\":\"Name\",\"Direction\":\"ASC\"}]", Page = 9, RowsPerPage = 1 };
        // Only beta contains "et", so there is one page and page 9 falls back to it.
        Assert.Equal(new[] { "beta" }, request.CreatePagedListResponse(Items).Data.Select(x => x.Name));

        // Without a direction the sort is ascending.
        request = new PagedListRequest<Item> { Sort = "[{\"Property\":\"Size\"}]", Page = 1, RowsPerPage = 2 };
        // No filter keeps all five; the two smallest sizes, 1 and 2, are gamma and omega.
        Assert.Equal(new[] { "gamma", "omega" }, request.CreatePagedListResponse(Items).Data.Select(x => x.Name));
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace DalmeRia.ServiceModel.Pagination
{
    /// <summary>
    /// Filters, sorts and pages in memory. A type can supply its own logic through public static
    /// FilterList or SortBy&lt;Property&gt; methods, found by reflection.
    /// </summary>
    public static class GenericPagination
    {
        /// <summary>
        /// Paginate a list of strongly typed items.
        /// </summary>
        /// <param name="items">The items to be paginated.</param>
        /// <param name="listRequestContext">The list request context that defines how the pagination should be done.</param>
        public static IEnumerable<T> Paginate<T>(IEnumerable<T> items, IListRequestContext listRequestContext)
        {
            // Filtering runs before sorting and paging, so TotalRows counts only the rows that
            // pass the filter.
            if (!string.IsNullOrEmpty(listRequestContext.Filter))
            {
                // A whitespace-only filter gets here but is returned unchanged by FilterItems.
                items = FilterItems<T>(items, listRequestContext.Filter);
            }

            if (listRequestContext.SortInfo != null)
            {
                items = SortItems<T>(items, listRequestContext.SortInfo);
            }

            return PaginateItems(items, listRequestContext.PagingInfo);
        }

        /// <summary>
        /// Filter a list of strongly typed items using the type specific filter function, if present.
        /// </summary>
        /// <param name="filter">The filter value entered in the UI.</param>
        /// <returns>The items resulting from the filter function or the unmodified source items.</returns>
        private static IEnumerable<T> FilterItems<T>(IEnumerable<T> items, string filter)
        {
            // Without a FilterList method on T, the filter text is ignored and every item is kept.
            if (!string.IsNullOrWhiteSpace(filter) && HasStaticMethod(typeof(T), "FilterList"))
            {
                // FilterList is called with the arguments (items, filter). A result that is not an
                // IEnumerable<T> becomes null.
                return InvokeStaticMethod<T>("FilterList", new object[] { items, filter }) as IEnumerable<T>;
            }
            return items;
        }

        /// <summary>
        /// Sort a list of strongly typed items.
        /// </summary>
        /// <param name="items">The items to be sorted.</param>
        /// <param name="sortInfo">The sort info that defines how the sorting should be done.</param>
        private static IEnumerable<T> SortItems<T>(IEnumerable<T> items, ISortInfo sortInfo)
        {
            IEnumerable<T> orderedItems = items;

            if (sortInfo == null)
            {
                return orderedItems;
            }

            // Property name matching ignores case. An unknown name leaves the order unchanged.
            var sortProperty = FindProperty<T>(sortInfo.Property);
            if (sortProperty != null)
            {
                // Any direction other than "asc", in any case, sorts descending. A missing Direction
                // sorts ascending.
                var asc = (sortInfo.Direction ?? "asc").ToLower() == "asc";
                // For example, a sort on "size" for MailboxItem looks for a static method named
                // SortBySize.
                string sortMethodName = "SortBy" + sortProperty.Name;

                if (HasStaticMethod(typeof(T), sortMethodName))
                {
                    orderedItems = InvokeStaticMethod<T>(sortMethodName, new object[] { items, asc }) as IEnumerable<T>;
                }
                else
                {
                    if (asc)
                    {
                        // ToList sorts right away. Values are compared through object, so the
                        // property type must be comparable.
                        orderedItems = items.OrderBy(x => GetPropertyValue(x, sortProperty.Name)).ToList();
                    }
                    else
                    {
                        orderedItems = items.OrderByDescending(x => GetPropertyValue(x, sortProperty.Name)).ToList();
                    }
                }
            }

            return orderedItems;
        }



        private static IEnumerable<T> PaginateItems<T>(IEnumerable<T> items, IPagingInfo pagingInfo)
        {
            IEnumerable<T> pagedItems = items;

            if (pagingInfo == null)
            {
                return pagedItems;
            }

            // TotalRows is set whenever paging info exists, even when no page gets cut out,
            // because the response reports it.
            pagingInfo.TotalRows = items.Count();

            if (pagingInfo.Page.HasValue && pagingInfo.RowsPerPage.HasValue)
            {
                var page = pagingInfo.Page.Value;
                var rowsPerPage = pagingInfo.RowsPerPage.Value;

                // A page or page size of zero or less returns every item instead of failing.
                if (page <= 0 || rowsPerPage <= 0)
                {
                    return pagedItems;
                }

                // For example, 25 rows at 10 per page gives 3 pages. A page above that is clamped
                // to the last page.
                var totalPages = (int)Math.Ceiling((double)pagingInfo.TotalRows / rowsPerPage);
                if (page > totalPages)
                {
                    page = totalPages;
                }

                // With no rows, totalPages is 0, so page becomes 0 and fromValue is negative. Skip
                // treats that as 0 and the result is empty.
                var fromValue = (page - 1) * rowsPerPage;
                if ((fromValue + rowsPerPage) > pagingInfo.TotalRows)
                {
                    // Shrinks the last page: with 25 rows, page 3 at 10 per page starts at row 20
                    // and takes 5.
                    rowsPerPage = pagingInfo.TotalRows - fromValue;
                }

                pagedItems = items.Skip(fromValue).Take(rowsPerPage);
            }

            return pagedItems;
        }

        /// <summary>
        /// Check the given type for a static method by name.
        /// </summary>
        public static bool HasStaticMethod(System.Type type, string methodName)
        {
            // Matches by name only, so an overload with different parameters still counts as
            // present.
            var methodCount = (from m in type.GetMethods(BindingFlags.Static | BindingFlags.InvokeMethod | BindingFlags.Public)
                               where m.Name == methodName
                               select m).Count();
            return (methodCount > 0);
        }

        /// <summary>
        /// Invoke a static method by name.
        /// </summary>
        private static object InvokeStaticMethod<T>(string methodName, object[] args)
        {
            // InvokeMember picks the overload that fits the runtime argument types and throws if
            // none fits.
            return typeof(T).InvokeMember(methodName, BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Static, null, null, args);
        }


        private static PropertyInfo FindProperty<T>(string name)
        {
            // ToLower is culture-sensitive, so some names can fail to match under certain
            // cultures.
            var properties = (from p in typeof(T).GetProperties()
                              where p.Name.ToLower() == name.ToLower()
                              select p);
            return properties.FirstOrDefault();
        }

        private static object GetPropertyValue(object obj, string propertyName)
        {
            var prop = obj.GetType().GetProperty(propertyName);
            if (prop == null)
            {
                return null;
            }
            return prop.GetValue(obj);
        }
    }
}

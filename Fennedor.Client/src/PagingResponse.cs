using System.Collections.Generic;

namespace Fennedor.Client
{
    /// <summary>
    /// Rows starts empty, so a page with no items gives an empty list rather than null.
    /// </summary>
    public class PagingResponse<T>
    {
        public PagingResponse()
        {
            Rows=new List<T>();
        }

        /// <summary>
        /// Actual items
        /// </summary>
        public virtual List<T> Rows { get; set; }

        /// <summary>
        /// total number of items, disregarding any paging
        /// </summary>
        public virtual int TotalRows { get; set; }
    }
}

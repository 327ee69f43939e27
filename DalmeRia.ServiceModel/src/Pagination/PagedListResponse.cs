using System.Collections.Generic;

namespace DalmeRia.ServiceModel.Pagination
{
    /// <summary>
    /// The paged list response.
    /// </summary>
    /// <typeparam name="T">Type of the response item</typeparam>
    public class PagedListResponse<T>
    {
        /// <summary>
        /// Gets or sets the total count of rows in the list. This value needs to be set by the service implementation in order to let the client page the list.
        /// </summary>
        public int Total { get; set; }

        /// <summary>
        /// Gets or sets the data of type T.
        /// </summary>
        public List<T> Data { get; set; } = new List<T>();
    }
}

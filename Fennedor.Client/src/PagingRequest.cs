namespace Fennedor.Client
{
    /// <summary>
    /// Every field is optional; a null value leaves the choice to the server.
    /// </summary>
    public class PagingRequest
    {
        /// <summary>
        /// Page to display
        /// </summary>
        public virtual int? Page { get; set; }

        /// <summary>
        /// Number of rows per page. 
        /// </summary>
        public virtual int? RowsPerPage { get; set; }

        /// <summary>
        /// Row index to start with
        /// </summary>
        public virtual int? Index { get; set; }

        /// <summary>
        /// Name of the column to sort by
        /// </summary>
        public virtual string SortBy { get; set; }

        /// <summary>
        /// Determines whether to sort descending
        /// </summary>
        public virtual bool Descending { get; set; }

        /// <summary>
        /// Filter to apply
        /// </summary>
        public virtual string Filter { get; set; }
    }
}

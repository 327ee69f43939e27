/*
 * The reseller's ID and name for an organization, plus ServiceStack error status.
 */
using ServiceStack;

namespace Fennedor.Client
{
    public class GetResellerStatusResponse
    {
        public virtual string ResellerId { get; set; }
        public virtual string ResellerName { get; set; }
        public virtual ResponseStatus ResponseStatus { get; set; }
    }
}

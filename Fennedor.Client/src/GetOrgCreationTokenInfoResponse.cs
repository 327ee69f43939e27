/*
 * Carries the organization name and billing address for a creation token, plus ServiceStack error
 * status.
 */
using ServiceStack;

namespace Fennedor.Client
{
    public class GetOrgCreationTokenInfoResponse
    {
        public virtual string OrganizationName { get; set; }
        public virtual BillingAddress BillingAddress { get; set; }
        public virtual ResponseStatus ResponseStatus { get; set; }
    }
}

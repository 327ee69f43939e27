/*
 * Asks by GET for an organization-creation token's details, sending TokenId as a query parameter.
 */
using ServiceStack;

namespace Fennedor.Client
{
    [Route("/registration/org-creation-info", "GET")]
    public class GetOrgCreationTokenInfo : IReturn<GetOrgCreationTokenInfoResponse>
    {
        public virtual string TokenId { get; set; }
    }
}

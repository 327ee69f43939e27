/*
 * Paged GET of a partner's org-creation tokens, where PartnerId fills the path.
 */
using ServiceStack;

namespace Fennedor.Client;

[Route("/partner/{PartnerId}/org-creation", "GET")]
public class GetOrgCreationTokens : PagingRequest, IReturn<GetOrgCreationTokensResponse>
{
    public virtual string PartnerId { get; set; }
}

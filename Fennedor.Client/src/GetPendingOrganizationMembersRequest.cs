/*
 * Paged listing of the pending members of organization Id, which fills the path.
 */
using ServiceStack;

namespace Fennedor.Client;

[Route("/organization/{Id}/members/pending", "GET")]
public class GetPendingOrganizationMembersRequest : PagingRequest, IReturn<PagingResponse<OrganizationMember>>
{
    public virtual string Id { get; set; }
}

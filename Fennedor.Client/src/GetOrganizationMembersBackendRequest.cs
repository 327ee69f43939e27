/*
 * Paged member listing for organization Id under the backend route prefix.
 */
using ServiceStack;

namespace Fennedor.Client;

[Route("/backend/organization/{Id}/members", "GET")]
public class GetOrganizationMembersBackendRequest : PagingRequest, IReturn<PagingResponse<OrganizationMember>>
{
    public virtual string Id { get; set; }
}

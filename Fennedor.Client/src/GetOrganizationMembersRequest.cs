/*
 * Paged member listing for organization Id, inheriting the paging, sort and filter fields.
 */
using ServiceStack;

namespace Fennedor.Client;

[Route("/organization/{Id}/members", "GET")]
public class GetOrganizationMembersRequest : PagingRequest, IReturn<PagingResponse<OrganizationMember>>
{
    public virtual string Id { get; set; }
}

/*
 * Fetches one member of organization Id, sending UserAddress as a query parameter.
 */
using ServiceStack;

namespace Fennedor.Client;

[Route("/organization/{Id}/member", "GET")]
public class GetOrganizationMemberRequest : IReturn<GetOrganizationMemberResponse>
{
    public virtual string Id { get; set; }
    public virtual string UserAddress { get; set; }
}

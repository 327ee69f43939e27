/*
 * Lists permission descriptions for UserAddress in organization OrganizationId; OrganizationId
 * fills the path and UserAddress goes in the query string.
 */
using ServiceStack;

namespace Fennedor.Client;

[Route("/organization/{OrganizationId}/members/list-permissions", "GET")]
public class GetPermissionListingForOrgUser : IReturn<GetPermissionListingForOrgUserResponse>
{
    public virtual string OrganizationId { get; set; }
    public virtual string UserAddress { get; set; }
}

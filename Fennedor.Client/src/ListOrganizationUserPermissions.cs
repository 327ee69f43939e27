/*
 * Parameterless GET of the organization member permission descriptions.
 */
using ServiceStack;

namespace Fennedor.Client
{
    [Route("/organization/members/list-permissions", "GET")]
    public class ListOrganizationUserPermissions : IReturn<ListOrganizationUserPermissionsResponse>
    {
    }
}

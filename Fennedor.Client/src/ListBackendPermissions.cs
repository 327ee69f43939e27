/*
 * Parameterless backend GET that lists the available backend permissions.
 */
using ServiceStack;

namespace Fennedor.Client
{
    [Route("/backend/accounts/list-backendpermissions", "GET")]
    public class ListBackendPermissions : IReturn<ListBackendPermissionsResponse>
    {
    }
}

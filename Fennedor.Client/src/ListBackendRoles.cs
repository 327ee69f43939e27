/*
 * Parameterless backend GET that lists backend role names.
 */
using ServiceStack;

namespace Fennedor.Client
{
    [Route("/backend/accounts/list-backendroles", "GET")]
    public class ListBackendRoles : IReturn<ListBackendRolesResponse>
    {
    }
}

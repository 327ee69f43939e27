/*
 * Parameterless GET of the service status; the reply holds a version string.
 */
using ServiceStack;

namespace Fennedor.Client
{
    [Route("/service/status", "GET")]
    public class GetServiceStatusRequest : IReturn<GetServiceStatusResponse>
    {

    }
}

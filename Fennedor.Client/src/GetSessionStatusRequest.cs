/*
 * Parameterless GET of the current session's status.
 */
using ServiceStack;

namespace Fennedor.Client
{
    [Route("/session/status", "GET")]
    public class GetSessionStatusRequest : IReturn<GetSessionStatusResponse>
    {
    }
}

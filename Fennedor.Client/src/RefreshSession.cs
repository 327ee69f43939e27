/*
 * Parameterless POST that refreshes the session; the reply is ServiceStack's EmptyResponse.
 */
using ServiceStack;

namespace Fennedor.Client
{
    [Route("/session/refresh", "POST")]
    public class RefreshSession : IReturn<EmptyResponse>
    {
    }
}

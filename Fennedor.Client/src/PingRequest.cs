/*
 * Parameterless GET of /ping that expects no reply body.
 */
using ServiceStack;

namespace Fennedor.Client
{
    [Route("/ping", "GET")]
    public class PingRequest : IReturnVoid
    {
        
    }
}

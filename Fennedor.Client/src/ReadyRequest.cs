/*
 * Parameterless GET of /ready that expects no reply body.
 */
using ServiceStack;

namespace Fennedor.Client
{
    [Route("/ready", "GET")]
    public class ReadyRequest : IReturnVoid
    {
        
    }
}

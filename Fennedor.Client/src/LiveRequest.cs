/*
 * Parameterless GET of /live that expects no reply body.
 */
using ServiceStack;

namespace Fennedor.Client
{
    [Route("/live", "GET")]
    public class LiveRequest : IReturnVoid
    {

    }
}

/*
 * Parameterless GET that returns a Metrics object from the metrics route.
 */
using ServiceStack;

namespace Fennedor.Client
{
    [Route("/metrics", "GET")]
    public class GetMetricsRequest : IReturn<Metrics>
    {
    }
}

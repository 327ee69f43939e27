/*
 * Backend PUT that sends a full CommissionEntry, inherited, as the replacement.
 */
using ServiceStack;

namespace Fennedor.Client
{
    [Route("/backend/partners/commission", "PUT")]
    public class ReplaceCommissionEntry : CommissionEntry, IReturn<EmptyResponse>
    {
    }
}

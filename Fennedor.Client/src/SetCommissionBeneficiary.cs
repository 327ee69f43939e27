/*
 * Backend PUT that assigns partner PartnerId as beneficiary of commission entry CommissionEntryId,
 * which fills the path.
 */
using ServiceStack;

namespace Fennedor.Client
{
    [Route("/backend/partners/commission/{CommissionEntryId}/beneficiary", "PUT")]
    public class SetCommissionBeneficiary : IReturn<EmptyResponse>
    {
        public virtual string CommissionEntryId { get; set; }
        public virtual string PartnerId { get; set; }
    }
}

/*
 * Backend POST that sets BeneficiaryId as commission beneficiary of organization OrganizationId,
 * which fills the path.
 */
using ServiceStack;

namespace Fennedor.Client
{
    [Route("/backend/organization/{OrganizationId}/commission-beneficiary", "POST")]
    public class SetCommissionBenificiaryOfOrgBackend : IReturn<EmptyResponse>
    {
        public virtual string OrganizationId { get; set; }
        public virtual string BeneficiaryId { get; set; }
    }
}

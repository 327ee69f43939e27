/*
 * Backend PUT that sets the license of organization OrgId to the given License.
 */
using ServiceStack;

namespace Fennedor.Client
{
    [Route("/backend/organizations/{OrgId}/license", "PUT")]
    public class SetLicense : IReturn<EmptyResponse>
    {
        public virtual string OrgId { get; set; }
        public virtual License License { get; set; }
    }
}

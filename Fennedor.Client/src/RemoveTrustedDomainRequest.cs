/*
 * DELETEs trusted domain DomainId of organization OrgId; both values fill the path.
 */
using ServiceStack;

namespace Fennedor.Client
{
    [Route("/organization/{OrgId}/trusteddomains/{DomainId}", "DELETE")]
    public class RemoveTrustedDomainRequest : IReturnVoid
    {
        public virtual string OrgId { get; set; }
        public virtual string DomainId { get; set; }
    }
}

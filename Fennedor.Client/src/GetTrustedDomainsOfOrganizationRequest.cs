/*
 * Lists the trusted domains of organization OrgId; the reply is a sequence of TrustedDomain.
 */
using ServiceStack;
using System.Collections.Generic;

namespace Fennedor.Client;

[Route("/organization/{OrgId}/trusteddomains", "GET")]
public class GetTrustedDomainsOfOrganizationRequest : IReturn<IEnumerable<TrustedDomain>>
{
    public virtual string OrgId { get; set; }
}

/*
 * Gets all user keys of organization OrgId; the route accepts any HTTP verb.
 */
using ServiceStack;
using System.Collections.Generic;

namespace Fennedor.Client;

[Route("/organization/{OrgId}/keys/user")]
public class GetOrganizationUserKeysRequest : IReturn<IEnumerable<Keys>>
{
    public virtual string OrgId { get; set; }
}

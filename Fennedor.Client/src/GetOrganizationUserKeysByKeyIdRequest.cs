/*
 * Looks up keys by KeyId within OrgId; because the route names no verb, it matches any verb.
 */
using ServiceStack;

namespace Fennedor.Client;

[Route("/organization/{OrgId}/keys/lookup/{KeyId}")]
public class GetOrganizationUserKeysByKeyIdRequest : IReturn<Keys>
{
    public virtual string OrgId { get; set; }
    public virtual string KeyId { get; set; }
}

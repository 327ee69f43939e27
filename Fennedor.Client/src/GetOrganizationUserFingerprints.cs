/*
 * Asks for the key fingerprints of organization OrgId, sending UserAddress as a query parameter;
 * the reply is a sequence of KeyFingerprint.
 */
using ServiceStack;
using System.Collections.Generic;

namespace Fennedor.Client;

[Route("/organization/{OrgId}/keys/user/fingerprints", "GET")]
public class GetOrganizationUserFingerprints : IReturn<IEnumerable<KeyFingerprint>>
{
    public virtual string OrgId { get; set; }
    public virtual string UserAddress { get; set; }
}

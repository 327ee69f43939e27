/*
 * Gets a public key by key ID, given either in the path or in the query string.
 */
using ServiceStack;

namespace Fennedor.Client;

[Route("/publickeys/id", "GET")]
[Route("/publickeys/id/{KeyId}", "GET")]
public class GetPublicKeyByIdRequest : IReturn<GetPublicKeyResponse>
{
    public virtual string KeyId { get; set; }
}

/*
 * Gets a public key by address, with the address given either in the path or in the query string.
 */
using ServiceStack;

namespace Fennedor.Client;

[Route("/publickeys/address", "GET")]
[Route("/publickeys/address/{Address}", "GET")]
public class GetPublicKeyByAddressRequest : IReturn<GetPublicKeyResponse>
{
    public virtual string Address { get; set; }
}

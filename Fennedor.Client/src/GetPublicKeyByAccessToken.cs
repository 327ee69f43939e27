/*
 * Gets a public key by access token, with the token given either in the path or in the query
 * string.
 */
using ServiceStack;

namespace Fennedor.Client;

[Route("/publickeys/token", "GET")]
[Route("/publickeys/token/{Token}", "GET")]
public class GetPublicKeyByAccessToken : IReturn<GetPublicKeyByAccessTokenResponse>
{
    public virtual string Token { get; set; }
}

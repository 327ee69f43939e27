/*
 * POSTs a challenge to obtain the account's two-factor secret.
 */
using ServiceStack;

namespace Fennedor.Client;

[Route("/account/2fa/secret", "POST")]
public class GetTwoFactorAuthSecretRequest : IReturn<GetTwoFactorAuthSecretResponse>
{
    public virtual string Challenge { get; set; }
}

/*
 * Parameterless GET that reports whether two-factor auth is on.
 */
using ServiceStack;

namespace Fennedor.Client;

[Route("/account/2fa/status", "GET")]
public class GetTwoFactorAuthStatusRequest : IReturn<GetTwoFactorAuthStatusResponse>
{
}

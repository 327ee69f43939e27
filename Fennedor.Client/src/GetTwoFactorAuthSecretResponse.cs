/*
 * Carries the two-factor secret as a string.
 */
namespace Fennedor.Client;

public class GetTwoFactorAuthSecretResponse
{
    public virtual string Secret { get; set; }
}

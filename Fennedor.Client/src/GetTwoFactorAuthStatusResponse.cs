/*
 * A single flag telling whether two-factor auth is enabled.
 */
namespace Fennedor.Client;

public class GetTwoFactorAuthStatusResponse
{
    public virtual bool Enabled { get; set; }
}

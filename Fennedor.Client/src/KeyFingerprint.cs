/*
 * Pairs a user ID with a key fingerprint string.
 */
namespace Fennedor.Client;

public class KeyFingerprint
{
    public virtual string UserId { get; set; }
    public virtual string Fingerprint { get; set; }
}

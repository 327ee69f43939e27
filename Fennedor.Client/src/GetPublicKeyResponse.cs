/*
 * Reply that holds a single public key as a string.
 */
namespace Fennedor.Client;

public class GetPublicKeyResponse
{
    public virtual string Key { get; set; }
}

/*
 * Store of PGP public key rings, looked up by mail address. The lookup returns null when no key is
 * found.
 */
using System.Threading.Tasks;
using Org.BouncyCastle.Bcpg.OpenPgp;

namespace DalmeRia.ServiceInterface.KeyStore;

public interface IPublicKeyStore
{
    void AddPublicKey(string publicKeyRing);

    void AddPublicKey(PgpPublicKeyRing publicKeyRing);

    Task<PgpPublicKeyRing?> GetPublicKeyForAddress(string address);
}

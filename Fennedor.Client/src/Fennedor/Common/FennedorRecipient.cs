/*
 * Pairs a recipient address with its public key ring; the constructor stores both as given, null
 * included.
 */
using Org.BouncyCastle.Bcpg.OpenPgp;

namespace Fennedor.Common
{
    public class FennedorRecipient : IFennedorRecipient
    {
        public string Address { get; }

        public PgpPublicKeyRing PublicKey { get; }

        public FennedorRecipient(string address, PgpPublicKeyRing publicKey)
        {
            Address = address;
            PublicKey = publicKey;
        }
    }
}

using Org.BouncyCastle.Bcpg.OpenPgp;

namespace Fennedor.Common
{
    /// <summary>
    /// A recipient of a FENNEDOR message; one without public key reads it with the one-time key.
    /// </summary>
    public interface IFennedorRecipient
    {
        string Address { get; }

        /// <summary>
        /// Null when the recipient has no FENNEDOR key.
        /// </summary>
        PgpPublicKeyRing PublicKey { get; }
    }
}

using System.Threading.Tasks;
using Org.BouncyCastle.Bcpg.OpenPgp;

namespace Fennedor.Common
{
    /// <summary>
    /// What the decoder asks for; key ids are given as 16 upper-case hex digits.
    /// </summary>
    public interface IFennedorKeyProvider
    {
        /// <summary>
        /// Null (or an exception) when the key is not available.
        /// </summary>
        Task<PgpPrivateKey> GetPrivateKey(string keyId);

        /// <summary>
        /// The signer's key; null (or an exception) when unknown.
        /// </summary>
        Task<PgpPublicKey> GetPublicKey(string keyId);

        /// <summary>
        /// Asked for when no private key opens a message that has a passphrase; null when none is given.
        /// </summary>
        string GetOneTimeEncryptionKey();
    }
}

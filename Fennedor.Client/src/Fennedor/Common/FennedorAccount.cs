using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Org.BouncyCastle.Bcpg.OpenPgp;
using Solterix.Pgp;

namespace Fennedor.Common
{
    /// <summary>
    /// A FENNEDOR user with the secret key ring, unlocked on demand with the password or, when the
    /// ring is held for an organisation master key, with the password key.
    /// </summary>
    public class FennedorAccount
    {
        private PgpSecretKeyRing _secretKeyRing;
        private bool _usePasswordKey;

        public string Username { get; set; }

        public string Password { get; set; }

        public string PasswordHash { get; set; }

        /// <summary>
        /// The ids of the secret keys of the ring, as 16 upper-case hex digits.
        /// </summary>
        public List<string> KeyIds { get; set; } = new List<string>();

        /// <summary>
        /// Sets the ring and fills <see cref="KeyIds"/>; with <paramref name="usePasswordKey"/> the ring is
        /// unlocked with <see cref="FennedorKeyManagement.GetPasswordKey"/> instead of the password.
        /// </summary>
        public void SetSecretKey(PgpSecretKeyRing secretKeyRing, bool usePasswordKey)
        {
            _secretKeyRing = secretKeyRing;
            _usePasswordKey = usePasswordKey;
            KeyIds = secretKeyRing.GetSecretKeys().Select(key => PgpUtils.KeyIdToString(key.KeyId)).ToList();
        }

        /// <summary>
        /// The secret key ring; its master key signs.
        /// </summary>
        public PgpSecretKeyRing GetSecretKey()
        {
            return _secretKeyRing;
        }

        /// <summary>
        /// Null when the ring has no such key; throws a <see cref="PgpException"/> when the secret
        /// does not unlock it.
        /// </summary>
        public Task<PgpPrivateKey> GetPrivateKey(string keyId)
        {
            var secretKey = _secretKeyRing?.GetSecretKeys()
                .FirstOrDefault(key => string.Equals(PgpUtils.KeyIdToString(key.KeyId), keyId, StringComparison.OrdinalIgnoreCase));
            return Task.FromResult(secretKey == null ? null : ExtractPrivateKey(secretKey));
        }

        /// <summary>
        /// The account's own key to encrypt to.
        /// </summary>
        internal PgpPublicKey GetEncryptionKey()
        {
            return PgpUtils.GetEncryptionKey(_secretKeyRing);
        }

        internal PgpPrivateKey ExtractPrivateKey(PgpSecretKey secretKey)
        {
            var passphrase = _usePasswordKey ? FennedorKeyManagement.GetPasswordKey(Username, Password) : Password;
            if (passphrase == null)
            {
                throw new InvalidOperationException("The account has no password to unlock its key");
            }

            return secretKey.ExtractPrivateKeyUtf8(passphrase.ToCharArray());
        }
    }
}

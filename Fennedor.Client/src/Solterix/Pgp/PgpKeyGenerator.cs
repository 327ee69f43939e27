using System;
using Org.BouncyCastle.Bcpg;
using Org.BouncyCastle.Bcpg.OpenPgp;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;

namespace Solterix.Pgp
{
    /// <summary>
    /// Generates OpenPGP key rings; the result of the last generation is kept in the properties.
    /// </summary>
    public class PgpKeyGenerator
    {
        private const int RsaKeySize = 2048;

        public PgpSecretKeyRing SecretKeyRing { get; private set; }

        public PgpPublicKeyRing PublicKeyRing { get; private set; }

        /// <summary>
        /// Generates one RSA master key that certifies, signs and encrypts, so the key used for
        /// encryption carries the user id. The secret key is protected with the password (AES-256).
        /// </summary>
        public void GenerateKeyRingWithRsaKeys(string userId, string password)
        {
            var random = new SecureRandom();
            var keyPairGenerator = new RsaKeyPairGenerator();
            keyPairGenerator.Init(new RsaKeyGenerationParameters(BigInteger.ValueOf(0x10001), random, RsaKeySize, 80));
            var masterKey = new PgpKeyPair(PublicKeyAlgorithmTag.RsaGeneral, keyPairGenerator.GenerateKeyPair(), DateTime.UtcNow);

            var hashedPackets = new PgpSignatureSubpacketGenerator();
            hashedPackets.SetKeyFlags(false, PgpKeyFlags.CanCertify | PgpKeyFlags.CanSign | PgpKeyFlags.CanEncryptCommunications | PgpKeyFlags.CanEncryptStorage);
            hashedPackets.SetPreferredSymmetricAlgorithms(false, new[] { (int)SymmetricKeyAlgorithmTag.Aes256, (int)SymmetricKeyAlgorithmTag.Aes128 });
            hashedPackets.SetPreferredHashAlgorithms(false, new[] { (int)HashAlgorithmTag.Sha256, (int)HashAlgorithmTag.Sha512 });
            hashedPackets.SetPreferredCompressionAlgorithms(false, new[] { (int)CompressionAlgorithmTag.Zip, (int)CompressionAlgorithmTag.Uncompressed });

            var keyRingGenerator = new PgpKeyRingGenerator(PgpSignature.PositiveCertification, masterKey, userId,
                SymmetricKeyAlgorithmTag.Aes256, HashAlgorithmTag.Sha256, true, password.ToCharArray(), true,
                hashedPackets.Generate(), null, random);

            SecretKeyRing = keyRingGenerator.GenerateSecretKeyRing();
            PublicKeyRing = keyRingGenerator.GeneratePublicKeyRing();
        }
    }
}

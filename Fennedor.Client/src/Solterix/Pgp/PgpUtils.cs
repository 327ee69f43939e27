using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Org.BouncyCastle.Bcpg;
using Org.BouncyCastle.Bcpg.OpenPgp;

namespace Solterix.Pgp
{
    /// <summary>
    /// Loading, saving and inspecting OpenPGP keys.
    /// </summary>
    public static class PgpUtils
    {
        /// <summary>
        /// Reads a public key ring from ASCII armour (binary is accepted as well).
        /// </summary>
        public static PgpPublicKeyRing LoadPublicKeyFromString(string publicKey)
        {
            using (var decoderStream = PgpUtilities.GetDecoderStream(new MemoryStream(Encoding.ASCII.GetBytes(publicKey))))
            {
                return new PgpPublicKeyRing(decoderStream);
            }
        }

        /// <summary>
        /// Reads a secret key ring from ASCII armour (binary is accepted as well).
        /// </summary>
        public static PgpSecretKeyRing LoadSecretKeyFromString(string secretKey)
        {
            using (var decoderStream = PgpUtilities.GetDecoderStream(new MemoryStream(Encoding.ASCII.GetBytes(secretKey))))
            {
                return new PgpSecretKeyRing(decoderStream);
            }
        }

        public static string SavePublicKeyToString(PgpPublicKeyRing publicKeyRing)
        {
            return Armor(publicKeyRing.GetEncoded());
        }

        public static string SaveSecretKeyToString(PgpSecretKeyRing secretKeyRing)
        {
            return Armor(secretKeyRing.GetEncoded());
        }

        /// <summary>
        /// The key id as 16 upper-case hex digits.
        /// </summary>
        public static string KeyIdToString(long keyId)
        {
            return keyId.ToString("X16");
        }

        /// <summary>
        /// The fingerprint as upper-case hex digits.
        /// </summary>
        public static string FingerprintToString(byte[] fingerprint)
        {
            return Convert.ToHexString(fingerprint);
        }

        /// <summary>
        /// The key to encrypt to: an encryption key with a user id (the master key of generated rings)
        /// comes first, then any other encryption key; null when the ring has none.
        /// </summary>
        public static PgpPublicKey GetEncryptionKey(PgpPublicKeyRing publicKeyRing)
        {
            return GetEncryptionKey(publicKeyRing.GetPublicKeys());
        }

        /// <summary>
        /// Same rule as for the public key ring, applied to the public parts of a secret key ring.
        /// </summary>
        public static PgpPublicKey GetEncryptionKey(PgpSecretKeyRing secretKeyRing)
        {
            return GetEncryptionKey(secretKeyRing.GetPublicKeys());
        }

        /// <summary>
        /// Null when the key has no user id.
        /// </summary>
        public static string GetFirstUserId(PgpPublicKey publicKey)
        {
            return publicKey.GetUserIds().FirstOrDefault();
        }

        private static PgpPublicKey GetEncryptionKey(IEnumerable<PgpPublicKey> publicKeys)
        {
            var encryptionKeys = publicKeys.Where(key => key.IsEncryptionKey && !key.IsRevoked() && HasEncryptionFlags(key)).ToList();
            return encryptionKeys.FirstOrDefault(key => key.GetUserIds().Any()) ?? encryptionKeys.FirstOrDefault();
        }

        /// <summary>
        /// A key without key flags counts as usable for encryption.
        /// </summary>
        private static bool HasEncryptionFlags(PgpPublicKey publicKey)
        {
            var keyFlags = publicKey.GetSignatures()
                .Where(signature => signature.HasSubpackets)
                .Select(signature => signature.GetHashedSubPackets().GetKeyFlags())
                .FirstOrDefault(flags => flags != 0);
            return keyFlags == 0 || (keyFlags & (PgpKeyFlags.CanEncryptCommunications | PgpKeyFlags.CanEncryptStorage)) != 0;
        }

        private static string Armor(byte[] encoded)
        {
            using (var memoryStream = new MemoryStream())
            {
                using (var armoredStream = new ArmoredOutputStream(memoryStream, false))
                {
                    armoredStream.Write(encoded, 0, encoded.Length);
                }

                return Encoding.ASCII.GetString(memoryStream.ToArray());
            }
        }
    }
}

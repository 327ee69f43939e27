using System.Linq;
using Org.BouncyCastle.Bcpg;
using Org.BouncyCastle.Bcpg.OpenPgp;
using Org.BouncyCastle.Security;

namespace Solterix.Pgp
{
    /// <summary>
    /// Operations on existing OpenPGP keys.
    /// </summary>
    public static class PgpKeyUtils
    {
        /// <summary>
        /// Returns a copy of the ring whose secret keys are protected with the new password; throws a
        /// <see cref="PgpException"/> when the old password does not unlock them.
        /// </summary>
        public static PgpSecretKeyRing CopySecretKeyRingWithNewPassword(PgpSecretKeyRing secretKeyRing, string oldPassword, string newPassword,
            SymmetricKeyAlgorithmTag algorithm)
        {
            var random = new SecureRandom();
            var result = secretKeyRing;
            foreach (var secretKey in secretKeyRing.GetSecretKeys().ToList())
            {
                var copy = PgpSecretKey.CopyWithNewPasswordUtf8(secretKey, oldPassword.ToCharArray(), newPassword.ToCharArray(), algorithm, random);
                result = PgpSecretKeyRing.InsertSecretKey(result, copy);
            }

            return result;
        }
    }
}

using System;
using System.Security.Cryptography;
using System.Text;

namespace Fennedor.Common
{
    /// <summary>
    /// Derives the secrets of an account from its user name and password: PBKDF2-SHA256 over the
    /// password, salted with the purpose and the lower-cased user name.
    /// </summary>
    public static class FennedorKeyManagement
    {
        private const int Iterations = 10000;
        private const int OutputLength = 32;

        /// <summary>
        /// What the server sees in place of the password.
        /// </summary>
        public static string GetPasswordHash(string username, string password)
        {
            return Derive("fennedor-password-hash", username, password);
        }

        /// <summary>
        /// The passphrase of the user key ring once it is held for the organisation master key; it
        /// cannot be computed from the password hash.
        /// </summary>
        public static string GetPasswordKey(string username, string password)
        {
            return Derive("fennedor-password-key", username, password);
        }

        private static string Derive(string purpose, string username, string password)
        {
            var salt = Encoding.UTF8.GetBytes(purpose + ":" + username.ToLowerInvariant());
            var derived = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(password), salt, Iterations, HashAlgorithmName.SHA256, OutputLength);
            return Convert.ToBase64String(derived);
        }
    }
}

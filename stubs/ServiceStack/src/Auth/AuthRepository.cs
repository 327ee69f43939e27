// Stand-in for ServiceStack's user and API key store, written from this project's callers
// (ConfigureAuth creates the API user and stores its key): not ServiceStack's own code.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace ServiceStack.Auth
{
    public class UserAuth
    {
        public int Id { get; set; }

        public string UserName { get; set; }

        public string Email { get; set; }

        public string DisplayName { get; set; }

        /// <summary>PBKDF2 (SHA-256) hash of the password, Base64.</summary>
        public string PasswordHash { get; set; }

        public string Salt { get; set; }

        public DateTime CreatedDate { get; set; }

        public DateTime ModifiedDate { get; set; }
    }

    public class ApiKey
    {
        /// <summary>The key itself, as sent in "Authorization: Bearer".</summary>
        public string Id { get; set; }

        public string UserAuthId { get; set; }

        public string Environment { get; set; }

        public string KeyType { get; set; }

        public DateTime CreatedDate { get; set; }

        public DateTime? ExpiryDate { get; set; }

        public DateTime? CancelledDate { get; set; }
    }

    public interface IAuthRepository
    {
        /// <summary>Stores a new user with the password's hash; the user gets its Id.</summary>
        UserAuth CreateUserAuth(UserAuth newUser, string password);

        UserAuth GetUserAuth(string userAuthId);

        UserAuth GetUserAuthByUserName(string userNameOrEmail);

        bool TryAuthenticate(string userName, string password, out UserAuth userAuth);
    }

    public interface IManageApiKeys
    {
        void StoreAll(IEnumerable<ApiKey> apiKeys);

        ApiKey GetApiKey(string apiKey);
    }

    public class InMemoryAuthRepository : IAuthRepository, IManageApiKeys
    {
        private const int HashIterations = 10000;

        private readonly ConcurrentDictionary<int, UserAuth> users = new ConcurrentDictionary<int, UserAuth>();
        private readonly ConcurrentDictionary<string, ApiKey> apiKeys = new ConcurrentDictionary<string, ApiKey>(StringComparer.Ordinal);
        private readonly object createLock = new object();
        private int lastUserId;

        public virtual UserAuth CreateUserAuth(UserAuth newUser, string password)
        {
            if (newUser == null)
            {
                throw new ArgumentNullException(nameof(newUser));
            }

            if (string.IsNullOrEmpty(newUser.UserName) && string.IsNullOrEmpty(newUser.Email))
            {
                throw new ArgumentException("A user needs a UserName or an Email.", nameof(newUser));
            }

            if (string.IsNullOrEmpty(password))
            {
                throw new ArgumentException("A user needs a password.", nameof(password));
            }

            lock (createLock)
            {
                if (GetUserAuthByUserName(newUser.UserName) != null || GetUserAuthByUserName(newUser.Email) != null)
                {
                    throw new ArgumentException($"User '{newUser.UserName ?? newUser.Email}' already exists.", nameof(newUser));
                }

                var salt = RandomNumberGenerator.GetBytes(16);
                newUser.Salt = Convert.ToBase64String(salt);
                newUser.PasswordHash = HashPassword(password, salt);
                newUser.Id = ++lastUserId;
                newUser.CreatedDate = newUser.ModifiedDate = DateTime.UtcNow;
                users[newUser.Id] = newUser;
                return newUser;
            }
        }

        public virtual UserAuth GetUserAuth(string userAuthId) =>
            int.TryParse(userAuthId, out var id) && users.TryGetValue(id, out var user) ? user : null;

        public virtual UserAuth GetUserAuthByUserName(string userNameOrEmail)
        {
            if (string.IsNullOrEmpty(userNameOrEmail))
            {
                return null;
            }

            return users.Values.FirstOrDefault(u =>
                string.Equals(u.UserName, userNameOrEmail, StringComparison.OrdinalIgnoreCase)
                || string.Equals(u.Email, userNameOrEmail, StringComparison.OrdinalIgnoreCase));
        }

        public virtual bool TryAuthenticate(string userName, string password, out UserAuth userAuth)
        {
            userAuth = GetUserAuthByUserName(userName);
            if (userAuth?.PasswordHash == null || password == null)
            {
                userAuth = null;
                return false;
            }

            var expected = Convert.FromBase64String(userAuth.PasswordHash);
            var actual = Convert.FromBase64String(HashPassword(password, Convert.FromBase64String(userAuth.Salt)));
            if (!CryptographicOperations.FixedTimeEquals(expected, actual))
            {
                userAuth = null;
                return false;
            }

            return true;
        }

        public virtual void StoreAll(IEnumerable<ApiKey> keys)
        {
            foreach (var key in keys)
            {
                apiKeys[key.Id] = key;
            }
        }

        public virtual ApiKey GetApiKey(string apiKey) =>
            apiKey != null && apiKeys.TryGetValue(apiKey, out var key) ? key : null;

        private static string HashPassword(string password, byte[] salt) =>
            Convert.ToBase64String(Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(password), salt, HashIterations, HashAlgorithmName.SHA256, 32));
    }
}

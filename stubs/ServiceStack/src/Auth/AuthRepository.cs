// Stand-in for ServiceStack's user and API key store, written from this project's callers
// (ConfigureAuth creates the API user and stores its key): not ServiceStack's own code.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace ServiceStack.Auth
{
    public class UserAuth
    {
        public int Id { get; set; }

        public string UserName { get; set; }
    }

    public class ApiKey
    {
        /// <summary>The key itself, as sent in "Authorization: Bearer".</summary>
        public string Id { get; set; }

        public string UserAuthId { get; set; }

        public string Environment { get; set; }

        public string KeyType { get; set; }

        public DateTime CreatedDate { get; set; }
    }

    public interface IAuthRepository
    {
        /// <summary>Stores a new user; the user gets its Id. The password is not kept: no provider here checks it.</summary>
        UserAuth CreateUserAuth(UserAuth newUser, string password);

        UserAuth GetUserAuth(string userAuthId);
    }

    public interface IManageApiKeys
    {
        void StoreAll(IEnumerable<ApiKey> apiKeys);

        ApiKey GetApiKey(string apiKey);
    }

    public class InMemoryAuthRepository : IAuthRepository, IManageApiKeys
    {
        private readonly ConcurrentDictionary<int, UserAuth> users = new ConcurrentDictionary<int, UserAuth>();
        private readonly ConcurrentDictionary<string, ApiKey> apiKeys = new ConcurrentDictionary<string, ApiKey>();
        private int lastUserId;

        public UserAuth CreateUserAuth(UserAuth newUser, string password)
        {
            newUser.Id = Interlocked.Increment(ref lastUserId);
            users[newUser.Id] = newUser;
            return newUser;
        }

        public UserAuth GetUserAuth(string userAuthId) =>
            int.TryParse(userAuthId, out var id) && users.TryGetValue(id, out var user) ? user : null;

        public void StoreAll(IEnumerable<ApiKey> keys)
        {
            foreach (var key in keys)
            {
                apiKeys[key.Id] = key;
            }
        }

        public ApiKey GetApiKey(string apiKey) =>
            apiKey != null && apiKeys.TryGetValue(apiKey, out var key) ? key : null;
    }
}

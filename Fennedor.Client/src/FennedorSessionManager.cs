/*
 * Keeps client sessions keyed by lower-cased user name and answers the decoder's key requests by
 * searching them. Key lookups only consider sessions whose ConnectionStatus is Connected. A
 * private key comes from the first connected session whose account lists the key id, and a public
 * key comes from whichever connected session comes first. New clients get the manager's client
 * details through InitClient, so those properties must be set before sessions are created; later
 * changes don't reach clients that already exist.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Org.BouncyCastle.Bcpg.OpenPgp;
using Solterix.Client.Base;

namespace Fennedor.Client
{
    public class FennedorSessionManager : IFennedorSessionManager
    {
        private readonly ConcurrentDictionary<string, FennedorClient> _sessions = new ConcurrentDictionary<string, FennedorClient>();

        public string ApiUrl { get; set; }
        public string ClientType { get; set; }
        public string ClientVersion { get; set; }
        public string DeviceId { get; set; }
        public string DeviceName { get; set; }
        public bool IsTrustedDevice { get; set; }

        public IEnumerable<FennedorClient> Sessions => _sessions.Values;

        public FennedorClient GetSession(string username)
        {
            // Every accessor lower-cases the name, so "Alice" and "alice" refer to the same
            // session.
            return _sessions.TryGetValue(username.ToLower(), out var session) ? session : null;
        }

        public FennedorClient CreateSession(string username)
        {
            var session = InitClient(new FennedorClient(username, ApiUrl));
            AddSession(username, session);
            return session;
        }

        public void AddSession(string username, FennedorClient session)
        {
            // The indexer replaces any session already stored under that name without logging it
            // out.
            _sessions[username.ToLower()] = session;
        }

        public void RemoveSession(string username)
        {
            _sessions.TryRemove(username.ToLower(), out _);
        }

        public FennedorClient GetFennedorClient()
        {
            return InitClient(new FennedorClient(ApiUrl));
        }

        public async Task<bool> HasPrivateKey(IEnumerable<string> keyIds)
        {
            foreach (var keyId in keyIds)
            {
                // Stops at the first id that some connected session holds; an empty list gives
                // false.
                if (await GetSessionWithKey(keyId) != null)
                {
                    return true;
                }
            }

            return false;
        }

        public async Task<PgpPrivateKey> GetPrivateKey(string keyId)
        {
            var session = await GetSessionWithKey(keyId);
            return session == null ? null : await session.GetPrivateKey(keyId);
        }

        public async Task<PgpPublicKey> GetPublicKey(string keyId)
        {
            // Any connected session serves; with none connected the result is null rather than an
            // exception.
            var session = ConnectedSessions.FirstOrDefault();
            return session == null ? null : await session.GetPublicKey(keyId);
        }

        /// <summary>
        /// No user can be asked from here; the one-time key comes with the request.
        /// </summary>
        public string GetOneTimeEncryptionKey()
        {
            return null;
        }

        private IEnumerable<FennedorClient> ConnectedSessions => Sessions.Where(x => x.ConnectionStatus == ConnectionStatus.Connected);

        private async Task<FennedorClient> GetSessionWithKey(string keyId)
        {
            foreach (var session in ConnectedSessions)
            {
                // Sessions are awaited one at a time, and the first match in the dictionary's
                // enumeration order wins, which need not be the order in which sessions were
                // added.
                var account = await session.GetFennedorAccountAsync();
                if (account.KeyIds.Contains(keyId))
                {
                    return session;
                }
            }

            return null;
        }

        private FennedorClient InitClient(FennedorClient client)
        {
            client.ClientType = ClientType;
            client.ClientVersion = ClientVersion;
            client.DeviceId = DeviceId;
            client.DeviceName = DeviceName;
            client.IsTrustedDevice = IsTrustedDevice;
            return client;
        }
    }
}

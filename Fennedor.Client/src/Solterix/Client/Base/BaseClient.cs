/*
 * Wraps one ServiceStack JsonServiceClient per instance and tracks whether it has signed in with
 * credentials. Authenticate and AuthenticateAsync both end in SignInAsync. SignInAsync marks the
 * client not connected and sends the credentials with the client details as Meta entries. Only
 * after the server accepts them does it record the user name and set Connected, so a failed
 * sign-in leaves the client NotConnected. The Send methods hand requests straight to the service
 * client.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ServiceStack;

namespace Solterix.Client.Base
{
    /// <summary>
    /// Session to a ServiceStack API: one service client (with its own cookies) per instance.
    /// </summary>
    public class BaseClient
    {
        /// <summary>
        /// Shared by all instances; Interlocked.Increment gives each instance a distinct Id
        /// starting at 1, even when clients are created on several threads.
        /// </summary>
        private static long _lastId;

        private readonly JsonServiceClient _serviceClient;

        /// <summary>
        /// Tells the sessions of this process apart.
        /// </summary>
        public long Id { get; } = Interlocked.Increment(ref _lastId);

        public string Username { get; private set; }

        public ConnectionStatus ConnectionStatus { get; private set; } = ConnectionStatus.NotConnected;

        /// <summary>
        /// Derived only from ConnectionStatus, so it reflects this client's last sign-in or logout,
        /// not a check of the session on the server.
        /// </summary>
        public bool IsAuthenticated => ConnectionStatus == ConnectionStatus.Connected;

        /// <summary>
        /// Client details sent with the login.
        /// </summary>
        public string ClientType { get; set; }
        public string ClientVersion { get; set; }
        public string DeviceId { get; set; }
        public string DeviceName { get; set; }
        public bool IsTrustedDevice { get; set; }

        public BaseClient(string baseUrl)
        {
            _serviceClient = new JsonServiceClient(baseUrl);
        }

        public BaseClient(string baseUrl, string username)
            : this(baseUrl)
        {
            Username = username;
        }

        /// <summary>
        /// The secret is kept by the derived client, which knows how to use it.
        /// </summary>
        public BaseClient(string baseUrl, string username, string authSecret, AuthSecretType authSecretType)
            : this(baseUrl, username)
        {
        }

        public IServiceClient GetServiceClient()
        {
            return _serviceClient;
        }

        public TResponse Send<TResponse>(IReturn<TResponse> request)
        {
            return _serviceClient.Send(request);
        }

        public Task<TResponse> SendAsync<TResponse>(IReturn<TResponse> request)
        {
            return _serviceClient.SendAsync(request);
        }

        public void Send(IReturnVoid request)
        {
            _serviceClient.Send(request);
        }

        public Task SendAsync(IReturnVoid request)
        {
            return _serviceClient.SendAsync(request);
        }

        public virtual void Authenticate(string username, string password, string authCode = null)
        {
            // Not through the virtual AuthenticateAsync, which a derived client may override too.
            SignInAsync(username, password, authCode).GetAwaiter().GetResult();
        }

        public virtual Task AuthenticateAsync(string username, string password, string authCode = null)
        {
            return SignInAsync(username, password, authCode);
        }

        private async Task SignInAsync(string username, string password, string authCode)
        {
            // Reset first so that a failed or interrupted attempt never leaves an earlier
            // Connected status in place.
            ConnectionStatus = ConnectionStatus.NotConnected;
            // Meta holds strings only, so the trust flag goes as bool.ToString, "True" or "False";
            // an exception from the request skips the two assignments below.
            await _serviceClient.SendAsync(new Authenticate
            {
                provider = "credentials",
                UserName = username,
                Password = password,
                Meta = new Dictionary<string, string>
                {
                    ["authCode"] = authCode,
                    ["clientType"] = ClientType,
                    ["clientVersion"] = ClientVersion,
                    ["deviceId"] = DeviceId,
                    ["deviceName"] = DeviceName,
                    ["trustedDevice"] = IsTrustedDevice.ToString(),
                },
            });
            Username = username;
            ConnectionStatus = ConnectionStatus.Connected;
        }

        public async Task LogoutAsync()
        {
            await _serviceClient.SendAsync(new Authenticate { provider = "logout" });
            // Set only after the request returns; if the logout throws, the client still reports
            // Connected.
            ConnectionStatus = ConnectionStatus.NotConnected;
        }
    }
}

// Stand-in for ServiceStack's auth providers, written from this project's callers (ConfigureAuth's
// ApiKeyAuthProvider, DalmeRiaAuthProvider deriving from CredentialsAuthProvider): not ServiceStack's
// own code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using ServiceStack.Web;

namespace ServiceStack.Auth
{
    public interface IAuthProvider
    {
        /// <summary>The provider's name, as in /auth/{provider}.</summary>
        string Provider { get; }
    }

    public abstract class AuthProvider : IAuthProvider
    {
        private static readonly IAuthEvents NoAuthEvents = new AuthEvents();

        protected AuthProvider(string provider)
        {
            Provider = provider;
        }

        public string Provider { get; set; }

        /// <summary>How long a saved session lives; null: the AuthFeature's SessionExpiry.</summary>
        public TimeSpan? SessionExpiry { get; set; }

        /// <summary>The AuthFeature's events once the provider is registered.</summary>
        public IAuthEvents AuthEvents => Feature?.AuthEvents ?? NoAuthEvents;

        internal AuthFeature Feature { get; set; }

        /// <summary>
        /// Keeps the session in the cache (it gets an id if it has none) and sets the session cookie
        /// on the answer, so later requests with that cookie are signed in.
        /// </summary>
        public virtual Task SaveSessionAsync(IServiceBase authService, IAuthSession session, TimeSpan? sessionExpiry = null, CancellationToken token = default)
        {
            if (Feature == null)
            {
                throw new InvalidOperationException($"The auth provider '{Provider}' is not registered with an AuthFeature.");
            }

            Feature.SaveSession(authService.Request, session, sessionExpiry);
            return Task.CompletedTask;
        }
    }

    /// <summary>Signs in with user name and password at POST /auth/credentials.</summary>
    public class CredentialsAuthProvider : AuthProvider
    {
        public const string Name = "credentials";

        public CredentialsAuthProvider()
            : base(Name)
        {
        }

        /// <summary>Checks user name and password; by default against the registered IAuthRepository.</summary>
        public virtual Task<bool> TryAuthenticateAsync(IServiceBase authService, string userName, string password, CancellationToken token = default)
        {
            var repository = authService.TryResolve<IAuthRepository>();
            return Task.FromResult(repository != null && repository.TryAuthenticate(userName, password, out _));
        }

        /// <summary>
        /// Marks the session signed in, runs the session's and the feature's OnAuthenticated and saves
        /// the session (which sets the session cookie). A non-null result is written instead of the
        /// AuthenticateResponse.
        /// </summary>
        public virtual async Task<IHttpResult> OnAuthenticatedAsync(IServiceBase authService, IAuthSession session, IAuthTokens tokens,
            Dictionary<string, string> authInfo, CancellationToken token = default)
        {
            session.AuthProvider = Provider;
            session.IsAuthenticated = true;
            session.OnAuthenticated(authService, session, tokens, authInfo);
            AuthEvents.OnAuthenticated(authService.Request, session, authService, tokens, authInfo);
            await SaveSessionAsync(authService, session, SessionExpiry, token);
            authService.Request.Items["__didauth"] = true;
            return null;
        }

        /// <summary>
        /// The work of POST /auth/{provider}: TryAuthenticateAsync (401 when it fails), the user's names
        /// on the session, then OnAuthenticatedAsync; the Authenticate request's Meta is the authInfo.
        /// </summary>
        public virtual async Task<object> AuthenticateAsync(IServiceBase authService, IAuthSession session, Authenticate request, CancellationToken token = default)
        {
            var userName = request.UserName;
            if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(request.Password)
                || !await TryAuthenticateAsync(authService, userName, request.Password, token))
            {
                throw new HttpError(401, "Unauthorized", "Invalid UserName or Password");
            }

            session.UserAuthName = userName;
            session.UserName ??= userName;
            var user = authService.TryResolve<IAuthRepository>()?.GetUserAuthByUserName(userName);
            if (user != null)
            {
                session.UserAuthId ??= user.Id.ToString();
                session.DisplayName ??= user.DisplayName;
                session.Email ??= user.Email;
            }

            var tokens = new AuthTokens { Provider = Provider, UserId = session.UserAuthId, UserName = userName, DisplayName = session.DisplayName };
            var authInfo = request.Meta != null ? new Dictionary<string, string>(request.Meta) : new Dictionary<string, string>();
            var result = await OnAuthenticatedAsync(authService, session, tokens, authInfo, token);
            if (result != null)
            {
                return result;
            }

            return new AuthenticateResponse
            {
                UserId = session.UserAuthId,
                UserName = userName,
                DisplayName = session.DisplayName,
                SessionId = session.Id,
            };
        }
    }

    /// <summary>Signs a request in by a stored API key sent as "Authorization: Bearer &lt;key&gt;".</summary>
    public class ApiKeyAuthProvider : AuthProvider
    {
        public const string Name = "apikey";

        public ApiKeyAuthProvider()
            : base(Name)
        {
        }

        /// <summary>When true, a key is accepted only over HTTPS.</summary>
        public bool RequireSecureConnection { get; set; } = true;

        /// <summary>The key types generated, and the only ones accepted.</summary>
        public string[] KeyTypes { get; set; } = { "secret" };

        public int KeySizeBytes { get; set; } = 24;

        /// <summary>One new random key per environment and key type (not stored: see IManageApiKeys.StoreAll).</summary>
        public virtual List<ApiKey> GenerateNewApiKeys(string userAuthId, params string[] environments)
        {
            var now = DateTime.UtcNow;
            return environments
                .SelectMany(environment => KeyTypes.Select(keyType => new ApiKey
                {
                    Id = CreateKey(),
                    UserAuthId = userAuthId,
                    Environment = environment,
                    KeyType = keyType,
                    CreatedDate = now,
                }))
                .ToList();
        }

        /// <summary>A signed-in session for a valid stored key, else null.</summary>
        internal IAuthSession AuthenticateApiKey(IRequest request, string key)
        {
            if (Feature == null || (RequireSecureConnection && !request.IsSecureConnection))
            {
                return null;
            }

            var repository = Feature.AppHost.TryResolve<IAuthRepository>();
            var apiKey = (repository as IManageApiKeys)?.GetApiKey(key);
            if (apiKey == null
                || apiKey.CancelledDate != null
                || (apiKey.ExpiryDate != null && apiKey.ExpiryDate <= DateTime.UtcNow)
                || (KeyTypes != null && KeyTypes.Length > 0 && !KeyTypes.Contains(apiKey.KeyType)))
            {
                return null;
            }

            var user = repository.GetUserAuth(apiKey.UserAuthId);
            var session = Feature.SessionFactory();
            session.UserAuthId = apiKey.UserAuthId;
            session.UserAuthName = user?.UserName ?? user?.Email;
            session.UserName = user?.UserName;
            session.DisplayName = user?.DisplayName;
            session.Email = user?.Email;
            session.AuthProvider = Provider;
            session.IsAuthenticated = true;
            return session;
        }

        private string CreateKey() =>
            Convert.ToBase64String(RandomNumberGenerator.GetBytes(KeySizeBytes)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    }
}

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
    }

    public abstract class AuthProvider : IAuthProvider
    {
        protected AuthProvider(string provider)
        {
            Provider = provider;
        }

        /// <summary>The provider's name, as in /auth/{provider}.</summary>
        public string Provider { get; }

        /// <summary>How long a saved session lives; never set here, so the AuthFeature's default applies.</summary>
        public TimeSpan? SessionExpiry { get; }

        public AuthEvents AuthEvents { get; } = new AuthEvents();

        internal AuthFeature Feature { get; set; }

        /// <summary>
        /// Keeps the session in the cache (it gets an id if it has none) and sets the session cookie
        /// on the answer, so later requests with that cookie are signed in.
        /// </summary>
        public Task SaveSessionAsync(IServiceBase authService, IAuthSession session, TimeSpan? sessionExpiry, CancellationToken token)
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
    public abstract class CredentialsAuthProvider : AuthProvider
    {
        public const string Name = "credentials";

        protected CredentialsAuthProvider()
            : base(Name)
        {
        }

        /// <summary>Checks user name and password.</summary>
        public abstract Task<bool> TryAuthenticateAsync(IServiceBase authService, string userName, string password, CancellationToken token);

        /// <summary>
        /// Marks the session signed in, runs the session's and the events' OnAuthenticated and saves
        /// the session (which sets the session cookie). A non-null result is written instead of the
        /// AuthenticateResponse.
        /// </summary>
        public virtual async Task<IHttpResult> OnAuthenticatedAsync(IServiceBase authService, IAuthSession session, IAuthTokens tokens,
            Dictionary<string, string> authInfo, CancellationToken token)
        {
            session.AuthProvider = Provider;
            session.IsAuthenticated = true;
            session.OnAuthenticated(authService, session, tokens, authInfo);
            AuthEvents.OnAuthenticated(authService.Request, session, authService, tokens, authInfo);
            await SaveSessionAsync(authService, session, SessionExpiry, token);
            return null;
        }

        /// <summary>
        /// The work of POST /auth/{provider}: TryAuthenticateAsync (401 when it fails), then
        /// OnAuthenticatedAsync; the Authenticate request's Meta is the authInfo.
        /// </summary>
        internal async Task<object> AuthenticateAsync(IServiceBase authService, IAuthSession session, Authenticate request, CancellationToken token)
        {
            var userName = request.UserName;
            if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(request.Password)
                || !await TryAuthenticateAsync(authService, userName, request.Password, token))
            {
                throw new HttpError(401, "Unauthorized", "Invalid UserName or Password");
            }

            session.UserAuthName = userName;
            var result = await OnAuthenticatedAsync(authService, session, new AuthTokens(), request.Meta ?? new Dictionary<string, string>(), token);
            return result ?? (object)new AuthenticateResponse { UserName = userName, SessionId = session.Id };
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

        /// <summary>One new random key per environment and key type (not stored: see IManageApiKeys.StoreAll).</summary>
        public List<ApiKey> GenerateNewApiKeys(string userAuthId, params string[] environments)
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
            if (RequireSecureConnection && !request.OriginalRequest.IsHttps)
            {
                return null;
            }

            var repository = (IAuthRepository)Feature.Host.Container.TryResolve(typeof(IAuthRepository));
            var apiKey = (repository as IManageApiKeys)?.GetApiKey(key);
            if (apiKey == null || (KeyTypes != null && KeyTypes.Length > 0 && !KeyTypes.Contains(apiKey.KeyType)))
            {
                return null;
            }

            var session = Feature.SessionFactory();
            session.UserAuthName = repository.GetUserAuth(apiKey.UserAuthId)?.UserName;
            session.AuthProvider = Provider;
            session.IsAuthenticated = true;
            return session;
        }

        private static string CreateKey() =>
            Convert.ToBase64String(RandomNumberGenerator.GetBytes(24)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    }
}

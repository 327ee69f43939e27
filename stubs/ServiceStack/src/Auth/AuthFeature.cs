// Stand-in for ServiceStack's auth feature, written from this project's callers (ConfigureAuth adds it
// with a session factory and providers; [Authenticate] and SessionAs rely on it): not ServiceStack's
// own code. Sessions live in the registered ICacheClient, keyed by the "ss-id" cookie.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using ServiceStack.Caching;
using ServiceStack.Web;

namespace ServiceStack.Auth
{
    public class AuthFeature : IPlugin
    {
        /// <summary>The cookie that carries the session id.</summary>
        public const string SessionCookieName = "ss-id";

        private const string SessionItemKey = "__session";

        /// <summary>How long a saved session lives when its provider sets no SessionExpiry.</summary>
        private static readonly TimeSpan DefaultSessionExpiry = TimeSpan.FromDays(14);

        private ICacheClient cache;

        public AuthFeature(Func<IAuthSession> sessionFactory, params IAuthProvider[] authProviders)
        {
            SessionFactory = sessionFactory ?? throw new ArgumentNullException(nameof(sessionFactory));
            AuthProviders = authProviders ?? Array.Empty<IAuthProvider>();
        }

        public Func<IAuthSession> SessionFactory { get; }

        public IAuthProvider[] AuthProviders { get; }

        internal ServiceStackHost Host { get; private set; }

        /// <summary>The registered ICacheClient, or an own in-memory one.</summary>
        internal ICacheClient Cache => cache ??= Host.Container.TryResolve(typeof(ICacheClient)) as ICacheClient ?? new MemoryCacheClient();

        /// <summary>Links the providers to this feature and adds POST /auth/{provider}.</summary>
        public void Register(IAppHost appHost)
        {
            Host = (ServiceStackHost)appHost;
            foreach (var provider in AuthProviders.OfType<AuthProvider>())
            {
                provider.Feature = this;
            }

            Host.RegisterService(typeof(AuthenticateService));
        }

        /// <summary>The AuthFeature of the request's host, if it has one.</summary>
        internal static AuthFeature Of(IRequest request) =>
            ((NetCoreRequest)request).Host.Plugins.OfType<AuthFeature>().FirstOrDefault();

        /// <summary>The request's session: from its API key, else from its session cookie; null if neither.</summary>
        internal static IAuthSession GetSession(IRequest request)
        {
            if (request.Items.TryGetValue(SessionItemKey, out var known))
            {
                return known as IAuthSession;
            }

            var session = Of(request)?.LoadSession(request);
            request.Items[SessionItemKey] = session;
            return session;
        }

        internal static bool IsAuthenticated(IRequest request) => GetSession(request)?.IsAuthenticated == true;

        internal void SaveSession(IRequest request, IAuthSession session, TimeSpan? expiry)
        {
            session.Id ??= CreateSessionId();
            Cache.Set(SessionKey(session.Id), session, expiry ?? DefaultSessionExpiry);
            request.Items[SessionItemKey] = session;

            var response = request.OriginalRequest.HttpContext.Response;
            if (!response.HasStarted)
            {
                response.Cookies.Append(SessionCookieName, session.Id, new CookieOptions
                {
                    Path = "/",
                    HttpOnly = true,
                    IsEssential = true,
                    Secure = request.OriginalRequest.IsHttps,
                    SameSite = Host.Config.UseSameSiteCookies ? SameSiteMode.Strict : SameSiteMode.Unspecified,
                });
            }
        }

        /// <summary>Forgets the cookie's session (kept for a new sign-in: only the cache entry goes).</summary>
        internal void RemoveSession(IRequest request, bool deleteCookie)
        {
            request.Items.Remove(SessionItemKey);
            var sessionId = request.OriginalRequest.Cookies[SessionCookieName];
            if (string.IsNullOrEmpty(sessionId))
            {
                return;
            }

            Cache.Remove(SessionKey(sessionId));
            if (deleteCookie && !request.OriginalRequest.HttpContext.Response.HasStarted)
            {
                request.OriginalRequest.HttpContext.Response.Cookies.Delete(SessionCookieName, new CookieOptions { Path = "/" });
            }
        }

        private IAuthSession LoadSession(IRequest request)
        {
            string authorization = request.OriginalRequest.Headers.Authorization;
            if (authorization != null && authorization.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
            {
                var key = authorization.Substring("Bearer ".Length).Trim();
                foreach (var provider in AuthProviders.OfType<ApiKeyAuthProvider>())
                {
                    var apiKeySession = provider.AuthenticateApiKey(request, key);
                    if (apiKeySession != null)
                    {
                        return apiKeySession;
                    }
                }
            }

            var sessionId = request.OriginalRequest.Cookies[SessionCookieName];
            return string.IsNullOrEmpty(sessionId) ? null : Cache.Get<IAuthSession>(SessionKey(sessionId));
        }

        private static string SessionKey(string sessionId) => "urn:iauthsession:" + sessionId;

        private static string CreateSessionId() => Convert.ToHexString(RandomNumberGenerator.GetBytes(20)).ToLowerInvariant();
    }

    /// <summary>POST /auth/{provider}: sign in with a credentials provider; POST /auth/logout: sign out.</summary>
    internal sealed class AuthenticateService : Service
    {
        public async Task<object> Post(Authenticate request)
        {
            var feature = AuthFeature.Of(Request);

            if (string.Equals(request.provider, "logout", StringComparison.OrdinalIgnoreCase))
            {
                feature.RemoveSession(Request, deleteCookie: true);
                return new AuthenticateResponse();
            }

            var provider = feature.AuthProviders.OfType<CredentialsAuthProvider>()
                .FirstOrDefault(p => string.Equals(p.Provider, request.provider, StringComparison.OrdinalIgnoreCase));
            if (provider == null)
            {
                throw new HttpError(404, "NotFound", $"No auth provider '{request.provider}' is registered.");
            }

            // A new sign-in gets a new session (and id); the one of the cookie, if any, ends.
            feature.RemoveSession(Request, deleteCookie: false);
            var session = feature.SessionFactory();
            return await provider.AuthenticateAsync(this, session, request, Request.OriginalRequest.HttpContext.RequestAborted);
        }
    }
}

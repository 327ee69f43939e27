// Stand-in for ServiceStack's auth sessions, written from this project's callers (ConfigureAuth's
// session factory, DalmeRiaSession, DalmeRiaAuthProvider): not ServiceStack's own code.
using System;
using System.Collections.Generic;
using ServiceStack.Web;

namespace ServiceStack.Auth
{
    public interface IAuthSession
    {
        /// <summary>The session id; also the value of the session cookie.</summary>
        string Id { get; set; }

        string UserAuthId { get; set; }

        /// <summary>The name the user signed in with.</summary>
        string UserAuthName { get; set; }

        string UserName { get; set; }

        string DisplayName { get; set; }

        string Email { get; set; }

        /// <summary>The provider that signed the user in ("credentials", "apikey", …).</summary>
        string AuthProvider { get; set; }

        bool IsAuthenticated { get; set; }

        DateTime CreatedAt { get; set; }

        DateTime LastModified { get; set; }

        /// <summary>Called by the provider once the user is signed in, before the session is saved.</summary>
        void OnAuthenticated(IServiceBase authService, IAuthSession session, IAuthTokens tokens, Dictionary<string, string> authInfo);
    }

    public class AuthUserSession : IAuthSession
    {
        public string Id { get; set; }

        public string UserAuthId { get; set; }

        public string UserAuthName { get; set; }

        public string UserName { get; set; }

        public string DisplayName { get; set; }

        public string Email { get; set; }

        public string AuthProvider { get; set; }

        public bool IsAuthenticated { get; set; }

        public DateTime CreatedAt { get; set; } = DateTime.UtcNow;

        public DateTime LastModified { get; set; } = DateTime.UtcNow;

        /// <summary>The authInfo of the sign-in (for credentials: the Meta of the Authenticate request).</summary>
        public Dictionary<string, string> Meta { get; set; } = new Dictionary<string, string>();

        /// <summary>Keeps the authInfo in <see cref="Meta"/>; override to add more.</summary>
        public virtual void OnAuthenticated(IServiceBase authService, IAuthSession session, IAuthTokens tokens, Dictionary<string, string> authInfo)
        {
            if (authInfo == null)
            {
                return;
            }

            foreach (var pair in authInfo)
            {
                if (pair.Value != null)
                {
                    Meta[pair.Key] = pair.Value;
                }
            }
        }
    }

    /// <summary>What a provider knows of the signed-in user.</summary>
    public interface IAuthTokens
    {
        string Provider { get; set; }

        string UserId { get; set; }

        string UserName { get; set; }

        string DisplayName { get; set; }
    }

    public class AuthTokens : IAuthTokens
    {
        public string Provider { get; set; }

        public string UserId { get; set; }

        public string UserName { get; set; }

        public string DisplayName { get; set; }
    }

    /// <summary>Hooks called by the providers; set your own on <see cref="AuthFeature.AuthEvents"/>.</summary>
    public interface IAuthEvents
    {
        void OnAuthenticated(IRequest httpReq, IAuthSession session, IServiceBase authService, IAuthTokens tokens, Dictionary<string, string> authInfo);

        void OnLogout(IRequest httpReq, IAuthSession session, IServiceBase authService);
    }

    /// <summary>Auth events that do nothing; derive from it to act on sign-in or sign-out.</summary>
    public class AuthEvents : IAuthEvents
    {
        public virtual void OnAuthenticated(IRequest httpReq, IAuthSession session, IServiceBase authService, IAuthTokens tokens, Dictionary<string, string> authInfo)
        {
        }

        public virtual void OnLogout(IRequest httpReq, IAuthSession session, IServiceBase authService)
        {
        }
    }
}

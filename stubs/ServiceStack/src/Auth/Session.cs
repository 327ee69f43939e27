// Stand-in for ServiceStack's auth sessions, written from this project's callers (ConfigureAuth's
// session factory, DalmeRiaSession, DalmeRiaAuthProvider): not ServiceStack's own code.
using System.Collections.Generic;
using ServiceStack.Web;

namespace ServiceStack.Auth
{
    public interface IAuthSession
    {
        /// <summary>The session id; also the value of the session cookie.</summary>
        string Id { get; set; }

        /// <summary>The name the user signed in with.</summary>
        string UserAuthName { get; set; }

        /// <summary>The provider that signed the user in ("credentials", "apikey", …).</summary>
        string AuthProvider { get; set; }

        bool IsAuthenticated { get; set; }

        /// <summary>Called by the provider once the user is signed in, before the session is saved.</summary>
        void OnAuthenticated(IServiceBase authService, IAuthSession session, IAuthTokens tokens, Dictionary<string, string> authInfo);
    }

    public class AuthUserSession : IAuthSession
    {
        public string Id { get; set; }

        public string UserAuthName { get; set; }

        public string AuthProvider { get; set; }

        public bool IsAuthenticated { get; set; }

        public virtual void OnAuthenticated(IServiceBase authService, IAuthSession session, IAuthTokens tokens, Dictionary<string, string> authInfo)
        {
        }
    }

    /// <summary>What a provider knows of the signed-in user.</summary>
    public interface IAuthTokens
    {
    }

    public class AuthTokens : IAuthTokens
    {
    }

    /// <summary>Hooks called by the providers; these do nothing.</summary>
    public class AuthEvents
    {
        public void OnAuthenticated(IRequest httpReq, IAuthSession session, IServiceBase authService, IAuthTokens tokens, Dictionary<string, string> authInfo)
        {
        }
    }
}

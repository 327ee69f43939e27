/*
 * Credentials sign-in checks the user name and password against a Fennedor session instead of a
 * local user store. TryAuthenticateAsync reuses or creates the Fennedor session for that user and
 * reports success only when its AuthenticateAsync completes without throwing. OnAuthenticatedAsync
 * then marks the ServiceStack session as authenticated, raises the session and global
 * authentication events, and saves the session.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Fennedor.Client;
using Solterix.Logging;
using DalmeRia.ServiceModel;
using ServiceStack;
using ServiceStack.Auth;
using ServiceStack.Web;

namespace DalmeRia.ServiceInterface.Auth
{
    public class DalmeRiaAuthProvider : CredentialsAuthProvider
    {
        private static readonly ILogger Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod()?.DeclaringType);
        
        private readonly IFennedorSessionManager _fennedorSessionManager;

        public DalmeRiaAuthProvider(
            IFennedorSessionManager fennedorSessionManager)
        {
            _fennedorSessionManager = fennedorSessionManager;
        }

        public override async Task<bool> TryAuthenticateAsync(IServiceBase authService, string userName, string password, CancellationToken token = new CancellationToken())
        {
            // Keeps one Fennedor session per user name. An existing one is reused; otherwise a new
            // one is created before the login attempt.
            var fennedorSession = _fennedorSessionManager.GetSession(userName);
            if (fennedorSession == null)
            {
                fennedorSession = _fennedorSessionManager.CreateSession(userName);
            }
            
            try
            {
               // Passes null for the auth code argument, which the UserAuthenticate request fills
               // from its own field.
               await fennedorSession.AuthenticateAsync(userName, password, null);
               return true;
            }
            catch (Exception e)
            {
                // Any exception, such as rejected credentials or a connection error, is logged and
                // becomes false. The caller sees a failed login, not an exception.
                Logger.LogError(e, e.Message ?? "");
                return false;
            }
        }

        public override async Task<IHttpResult> OnAuthenticatedAsync(IServiceBase authService, IAuthSession session, IAuthTokens tokens,
            Dictionary<string, string> authInfo, CancellationToken token = new CancellationToken())
        {
            // Records this provider on the session before the events run, so handlers see which
            // provider authenticated it.
            session.AuthProvider = Provider;
            
            try
            {
                session.IsAuthenticated = true;
                session.OnAuthenticated(authService, session, tokens, authInfo);
                AuthEvents.OnAuthenticated(authService.Request, session, authService, tokens, authInfo);
            }
            finally
            {
                // Runs in finally, so the session is saved and the request is flagged as
                // authenticated even when an event handler throws. That exception still propagates
                // after this block.
                await this.SaveSessionAsync(authService, session, SessionExpiry, token);
                authService.Request.Items["__didauth"] = true;
            }

            // Returns no custom HTTP result.
            return null;
        }
    }
}

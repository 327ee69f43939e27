/*
 * Authenticated operations on the Fennedor sessions held by the service. The handlers look up,
 * list, sign in and log out those sessions by user name. They report each session's authentication
 * state from a status call or from the session's own flag.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Fennedor.Client;
using DalmeRia.ServiceInterface.Utils;
using Solterix.Logging;
using DalmeRia.ServiceModel;
using ServiceStack;
using ServiceStack.Web;

namespace DalmeRia.ServiceInterface.Controller
{
    public class SessionManagementService : BaseService
    {
        [Authenticate]
        public async Task<object> Any(GetSession request)
        {
            var fennedorSession = GetSession(request.Username);

            if (fennedorSession == null)
            {
                // An unknown user name yields a null response, not an error.
                return null;
            }

            GetSessionStatusResponse sessionStatusResponse = await fennedorSession.GetSessionStatusAsync();

            return new SessionInfo
            {
                Id = fennedorSession.Id,
                Username = fennedorSession.Username,
                IsAuthenticated = sessionStatusResponse.Authenticated
            };
        }
        
        [Authenticate]
        public async Task<object> Any(GetSessions r)
        {
            List<SessionInfo> sessions = new List<SessionInfo>();
            foreach (var fennedorSession in FennedorSessionManager.Sessions)
            {
                // Statuses are fetched one session at a time, in the order the manager lists them.
                GetSessionStatusResponse sessionStatusResponse = await fennedorSession.GetSessionStatusAsync();
                
                SessionInfo sessionInfo = new SessionInfo
                {
                    Id = fennedorSession.Id,
                    Username = fennedorSession.Username,
                    IsAuthenticated = sessionStatusResponse.Authenticated
                };
                
                sessions.Add(sessionInfo);
            }

            return sessions;
        }

        [Authenticate]
        public async Task<SessionInfo> Any(UserAuthenticate request)
        {
            var session = GetSession(request.Username);

            // Passes the request's auth code along with the credentials; IsAuthenticated below
            // reflects the session after this call.
            await session.AuthenticateAsync(request.Username, request.Password, request.AuthCode);

            return new SessionInfo
            {
                Id = session.Id,
                Username = session.Username,
                IsAuthenticated = session.IsAuthenticated
            };
        }

        [Authenticate]
        public async Task Any(Logout request)
        {
            var fennedorSession = FennedorSessionManager.GetSession(request.Username);
            if (fennedorSession == null)
            {
                return;
            }

            // Logs out at the server only when the session is signed in. The session is removed
            // from the manager either way.
            if (fennedorSession.IsAuthenticated)
            {
                await fennedorSession.LogoutAsync();
            }

            FennedorSessionManager.RemoveSession(request.Username);
        }
    }
}

// Stand-in for ServiceStack's Service base class, written from this project's callers (the services
// in DalmeRia.ServiceInterface, DalmeRiaAuthProvider): not ServiceStack's own code.
using System;
using ServiceStack.Auth;
using ServiceStack.Web;

namespace ServiceStack
{
    /// <summary>What an auth provider gets of the service that signs a user in.</summary>
    public interface IServiceBase
    {
        IRequest Request { get; }
    }

    /// <summary>
    /// Base class of the services. The host creates one per request, fills its public settable
    /// properties from the registered services, sets Request and calls the Any/Get/Post/Put/Delete
    /// method that takes the request DTO.
    /// </summary>
    public class Service : IServiceBase
    {
        public IRequest Request { get; set; }

        /// <summary>
        /// The signed-in session of this request (API key or session cookie) as <typeparamref name="TUserSession"/>;
        /// a new, unauthenticated one when there is none.
        /// </summary>
        public virtual TUserSession SessionAs<TUserSession>()
        {
            var session = AuthFeature.GetSession(Request);
            if (session is TUserSession typed)
            {
                return typed;
            }

            if (session != null)
            {
                return session.ConvertTo<TUserSession>();
            }

            return typeof(TUserSession).IsAbstract ? default : Activator.CreateInstance<TUserSession>();
        }
    }
}

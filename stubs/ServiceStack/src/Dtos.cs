// Stand-in for the ServiceStack.Interfaces marker interfaces and common DTOs that the request DTOs use.
// Written from this project's callers; not ServiceStack's own code.
using System.Collections.Generic;

namespace ServiceStack
{
    /// <summary>A request DTO whose service answers with a <typeparamref name="T"/>.</summary>
    public interface IReturn<T> { }

    /// <summary>A request DTO whose service answers with no body.</summary>
    public interface IReturnVoid { }

    public interface IGet { }

    public interface IPost { }

    /// <summary>The error part of a response: error code (the exception type) and message.</summary>
    public class ResponseStatus
    {
        public string ErrorCode { get; set; }

        public string Message { get; set; }
    }

    public class EmptyResponse
    {
    }

    /// <summary>The body of an error answer: <c>{"responseStatus":{"errorCode":..,"message":..}}</c>.</summary>
    public class ErrorResponse
    {
        public ResponseStatus ResponseStatus { get; set; }
    }

    /// <summary>
    /// Sign in with the provider named in the path (<c>POST /auth/credentials</c> with user name and
    /// password), or sign out with <c>POST /auth/logout</c>.
    /// </summary>
    [Route("/auth/{provider}")]
    public class Authenticate : IReturn<AuthenticateResponse>, IPost
    {
        public string provider { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        /// <summary>Extra sign-in details; they reach the provider as its authInfo.</summary>
        public Dictionary<string, string> Meta { get; set; }
    }

    public class AuthenticateResponse
    {
        public string SessionId { get; set; }

        public string UserName { get; set; }
    }
}

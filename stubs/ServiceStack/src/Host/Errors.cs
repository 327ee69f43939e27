// Stand-in for ServiceStack's error answers, written from this project's callers (AppHost's service
// exception handler returns request.CreateErrorResponse(exception)): not ServiceStack's own code.
using System;
using ServiceStack.Web;

namespace ServiceStack
{
    public static class ErrorResponseExtensions
    {
        /// <summary>
        /// The answer for an exception thrown while serving <paramref name="request"/>: an
        /// <see cref="ErrorResponse"/> (error code = exception type name, message) with the status code
        /// of the exception (HttpError's own, 401, 400 or 500).
        /// </summary>
        public static IHttpResult CreateErrorResponse(this object request, Exception exception)
        {
            return ErrorUtils.CreateErrorResult(exception);
        }
    }

    internal static class ErrorUtils
    {
        public static IHttpResult CreateErrorResult(Exception exception) =>
            CreateErrorResult(StatusCodeFor(exception), ErrorCodeFor(exception), exception.Message);

        public static IHttpResult CreateErrorResult(int statusCode, string errorCode, string message) =>
            new HttpResult(
                new ErrorResponse { ResponseStatus = new ResponseStatus { ErrorCode = errorCode, Message = message } },
                statusCode);

        public static int StatusCodeFor(Exception exception)
        {
            switch (exception)
            {
                case IHasStatusCode withStatus:
                    return withStatus.StatusCode;
                case Microsoft.AspNetCore.Http.BadHttpRequestException badRequest:
                    return badRequest.StatusCode;
                case UnauthorizedAccessException _:
                    return 401;
                case ArgumentException _:
                    return 400;
                default:
                    return 500;
            }
        }

        public static string ErrorCodeFor(Exception exception) =>
            exception is HttpError httpError && !string.IsNullOrEmpty(httpError.ErrorCode)
                ? httpError.ErrorCode
                : exception.GetType().Name;
    }
}

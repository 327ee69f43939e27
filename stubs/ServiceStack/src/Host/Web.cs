// Stand-in for ServiceStack's request and response abstractions (ServiceStack.Web), written from this
// project's callers (AppHost's error handlers, DalmeRiaAuthProvider, the services): not ServiceStack's
// own code. They wrap the ASP.NET Core HttpRequest and HttpResponse.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using ServiceStack.Web;

namespace ServiceStack.Web
{
    public interface IRequest
    {
        /// <summary>The ASP.NET Core request.</summary>
        HttpRequest OriginalRequest { get; }

        /// <summary>Values kept for the time of this request.</summary>
        Dictionary<string, object> Items { get; }

        /// <summary>The files of a multipart/form-data request.</summary>
        IHttpFile[] Files { get; }
    }

    public interface IResponse
    {
        int StatusCode { get; set; }

        /// <summary>Writes text to the body (text/plain unless a content type is set).</summary>
        Task WriteAsync(string text);
    }

    /// <summary>An uploaded file of a multipart/form-data request.</summary>
    public interface IHttpFile
    {
        Stream InputStream { get; }
    }

    /// <summary>A result that a service or auth provider answers with instead of its usual one.</summary>
    public interface IHttpResult
    {
    }
}

namespace ServiceStack
{
    /// <summary>A body (DTO, string, byte[] or Stream; null for none) with the status code to answer with.</summary>
    internal sealed class HttpResult : IHttpResult
    {
        public HttpResult(object response, int statusCode)
        {
            Response = response;
            StatusCode = statusCode;
        }

        public int StatusCode { get; }

        public object Response { get; }
    }

    /// <summary>An exception that answers with its own status code and error code.</summary>
    internal sealed class HttpError : Exception, IHasStatusCode
    {
        public HttpError(int statusCode, string errorCode, string message)
            : base(message)
        {
            StatusCode = statusCode;
            ErrorCode = errorCode;
        }

        public int StatusCode { get; }

        public string ErrorCode { get; }
    }

    internal sealed class NetCoreRequest : IRequest
    {
        public NetCoreRequest(ServiceStackHost host, HttpContext context, string operationName)
        {
            Host = host;
            OriginalRequest = context.Request;
            OperationName = operationName;
        }

        public ServiceStackHost Host { get; }

        public HttpRequest OriginalRequest { get; }

        /// <summary>The name of the request DTO type.</summary>
        public string OperationName { get; }

        public Dictionary<string, object> Items { get; } = new Dictionary<string, object>();

        public IHttpFile[] Files { get; private set; } = Array.Empty<IHttpFile>();

        public IServiceProvider RequestServices => OriginalRequest.HttpContext.RequestServices;

        public void SetFiles(IFormFileCollection formFiles)
        {
            Files = formFiles.Select(f => (IHttpFile)new NetCoreHttpFile(f)).ToArray();
        }
    }

    internal sealed class NetCoreResponse : IResponse
    {
        private readonly HttpResponse response;

        public NetCoreResponse(HttpResponse response)
        {
            this.response = response;
        }

        public int StatusCode
        {
            get => response.StatusCode;
            set => response.StatusCode = value;
        }

        public Task WriteAsync(string text)
        {
            if (!response.HasStarted && string.IsNullOrEmpty(response.ContentType))
            {
                response.ContentType = "text/plain; charset=utf-8";
            }

            return response.WriteAsync(text ?? string.Empty);
        }
    }

    internal sealed class NetCoreHttpFile : IHttpFile
    {
        private readonly IFormFile file;
        private Stream stream;

        public NetCoreHttpFile(IFormFile file)
        {
            this.file = file;
        }

        public Stream InputStream => stream ??= file.OpenReadStream();
    }
}

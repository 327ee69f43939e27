// Stand-in for ServiceStack's request and response abstractions (ServiceStack.Web), written from this
// project's callers (AppHost's error handlers, DalmeRiaAuthProvider, the services): not ServiceStack's
// own code. They wrap the ASP.NET Core HttpRequest and HttpResponse.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using ServiceStack.Web;

namespace ServiceStack.Web
{
    public interface IRequest
    {
        /// <summary>The ASP.NET Core request.</summary>
        HttpRequest OriginalRequest { get; }

        IResponse Response { get; }

        /// <summary>The HTTP method, upper case.</summary>
        string Verb { get; }

        string PathInfo { get; }

        /// <summary>The name of the request DTO type.</summary>
        string OperationName { get; }

        /// <summary>The bound request DTO (null until bound).</summary>
        object Dto { get; }

        bool IsSecureConnection { get; }

        /// <summary>Values kept for the time of this request.</summary>
        Dictionary<string, object> Items { get; }

        /// <summary>The files of a multipart/form-data request.</summary>
        IHttpFile[] Files { get; }

        string GetHeader(string name);
    }

    public interface IResponse
    {
        /// <summary>The ASP.NET Core response.</summary>
        HttpResponse OriginalResponse { get; }

        int StatusCode { get; set; }

        string ContentType { get; set; }

        void AddHeader(string name, string value);

        /// <summary>Writes text to the body (text/plain unless a content type is set).</summary>
        Task WriteAsync(string text);
    }

    /// <summary>An uploaded file of a multipart/form-data request.</summary>
    public interface IHttpFile
    {
        /// <summary>The name of the form part.</summary>
        string Name { get; }

        string FileName { get; }

        string ContentType { get; }

        long ContentLength { get; }

        Stream InputStream { get; }
    }

    /// <summary>A service result that sets the status code, content type or headers of the answer.</summary>
    public interface IHttpResult
    {
        int StatusCode { get; set; }

        string ContentType { get; set; }

        Dictionary<string, string> Headers { get; }

        /// <summary>The body: a DTO (written as JSON), a string, a byte[] or a Stream; null for none.</summary>
        object Response { get; set; }
    }
}

namespace ServiceStack
{
    public class HttpResult : IHttpResult
    {
        public HttpResult()
            : this(null, 200)
        {
        }

        public HttpResult(object response, int statusCode = 200, string contentType = null)
        {
            Response = response;
            StatusCode = statusCode;
            ContentType = contentType;
        }

        public int StatusCode { get; set; }

        public string ContentType { get; set; }

        public Dictionary<string, string> Headers { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public object Response { get; set; }
    }

    /// <summary>An exception that answers with its own status code and error code.</summary>
    public class HttpError : Exception, IHasStatusCode
    {
        public HttpError(int statusCode, string errorCode, string message)
            : base(message)
        {
            StatusCode = statusCode;
            ErrorCode = errorCode;
        }

        public HttpError(System.Net.HttpStatusCode statusCode, string message)
            : this((int)statusCode, statusCode.ToString(), message)
        {
        }

        public int StatusCode { get; }

        public string ErrorCode { get; }
    }

    internal sealed class NetCoreRequest : IRequest
    {
        private IHttpFile[] files = Array.Empty<IHttpFile>();

        public NetCoreRequest(ServiceStackHost host, HttpContext context, string operationName)
        {
            Host = host;
            OriginalRequest = context.Request;
            Response = new NetCoreResponse(context.Response);
            OperationName = operationName;
        }

        public ServiceStackHost Host { get; }

        public HttpRequest OriginalRequest { get; }

        public IResponse Response { get; }

        public string Verb => OriginalRequest.Method.ToUpperInvariant();

        public string PathInfo => OriginalRequest.Path.Value;

        public string OperationName { get; }

        public object Dto { get; set; }

        public bool IsSecureConnection => OriginalRequest.IsHttps;

        public Dictionary<string, object> Items { get; } = new Dictionary<string, object>();

        public IHttpFile[] Files => files;

        public IServiceProvider RequestServices => OriginalRequest.HttpContext.RequestServices;

        public string GetHeader(string name)
        {
            var values = OriginalRequest.Headers[name];
            return values.Count == 0 ? null : values.ToString();
        }

        public void SetFiles(IFormFileCollection formFiles)
        {
            var list = new List<IHttpFile>();
            foreach (var formFile in formFiles)
            {
                list.Add(new NetCoreHttpFile(formFile));
            }

            files = list.ToArray();
        }
    }

    internal sealed class NetCoreResponse : IResponse
    {
        public NetCoreResponse(HttpResponse response)
        {
            OriginalResponse = response;
        }

        public HttpResponse OriginalResponse { get; }

        public int StatusCode
        {
            get => OriginalResponse.StatusCode;
            set => OriginalResponse.StatusCode = value;
        }

        public string ContentType
        {
            get => OriginalResponse.ContentType;
            set => OriginalResponse.ContentType = value;
        }

        public void AddHeader(string name, string value)
        {
            OriginalResponse.Headers[name] = value;
        }

        public Task WriteAsync(string text)
        {
            if (!OriginalResponse.HasStarted && string.IsNullOrEmpty(OriginalResponse.ContentType))
            {
                OriginalResponse.ContentType = "text/plain; charset=utf-8";
            }

            return OriginalResponse.WriteAsync(text ?? string.Empty);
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

        public string Name => file.Name;

        public string FileName => file.FileName;

        public string ContentType => file.ContentType;

        public long ContentLength => file.Length;

        public Stream InputStream => stream ??= file.OpenReadStream();
    }
}

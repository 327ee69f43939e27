// Stand-in for ServiceStack's service clients (ServiceStack.Client), written from this project's
// callers (Solterix.Client.Base.BaseClient, FennedorClient.SendMail): not ServiceStack's own code.
// Requests go over HttpClient (process default proxy, one cookie container per client); bodies are
// JSON through ServiceStack.Text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using ServiceStack.Text;

namespace ServiceStack
{
    public interface IServiceClient
    {
    }

    /// <summary>A file for PostFilesWithRequest; the stream is read from its position and not closed.</summary>
    public class UploadFile
    {
        public UploadFile(Stream stream)
        {
            Stream = stream ?? throw new ArgumentNullException(nameof(stream));
        }

        public Stream Stream { get; }

        public string FileName { get; set; }

        public string ContentType { get; set; }
    }

    /// <summary>A non-2xx answer; the message is the responseStatus message, else the body text, else the reason phrase.</summary>
    public class WebServiceException : Exception
    {
        public WebServiceException(string message)
            : base(message)
        {
        }

        public int StatusCode { get; set; }

        /// <summary>The responseStatus errorCode (the server's exception type), else the HTTP status name.</summary>
        public string ErrorCode { get; set; }

        public string ErrorMessage => Message;
    }

    /// <summary>
    /// Sends request DTOs to the URL of their [Route] (the one whose placeholders are all set):
    /// GET/DELETE with the other properties in the query string, POST/PUT/PATCH with the DTO as JSON.
    /// byte[] and string answers are the raw body, others JSON (camelCase or PascalCase names).
    /// </summary>
    public abstract class ServiceClientBase : IServiceClient
    {
        private readonly HttpClient httpClient;
        private readonly string baseUri;

        protected ServiceClientBase(string baseUri)
        {
            if (string.IsNullOrEmpty(baseUri))
            {
                throw new ArgumentNullException(nameof(baseUri));
            }

            this.baseUri = baseUri.TrimEnd('/');
            var handler = new HttpClientHandler
            {
                // The cookies of this client, such as the session cookie of /auth/credentials.
                CookieContainer = new CookieContainer(),
                UseCookies = true,
                UseProxy = true,
                Proxy = new DefaultProxy(),
            };
            httpClient = new HttpClient(handler);
        }

        public TResponse Send<TResponse>(IReturn<TResponse> request) =>
            SendAsync(request).ConfigureAwait(false).GetAwaiter().GetResult();

        public Task<TResponse> SendAsync<TResponse>(IReturn<TResponse> request) =>
            SendRequestAsync<TResponse>(request);

        public void Send(IReturnVoid request) =>
            SendAsync(request).ConfigureAwait(false).GetAwaiter().GetResult();

        public Task SendAsync(IReturnVoid request) =>
            SendRequestAsync<byte[]>(request);

        /// <summary>
        /// POSTs multipart/form-data to the request's route: its properties as form fields and each file
        /// as a part named by its FileName.
        /// </summary>
        public TResponse PostFilesWithRequest<TResponse>(object request, IEnumerable<UploadFile> files)
        {
            var target = ClientRoute.Resolve(request, "POST");
            var content = new MultipartFormDataContent();
            foreach (var field in ClientRoute.ValuesOf(request, target.RouteProperties))
            {
                content.Add(new StringContent(field.Value, Encoding.UTF8), field.Key);
            }

            foreach (var file in files ?? Enumerable.Empty<UploadFile>())
            {
                var part = new StreamContent(file.Stream);
                part.Headers.ContentType = MediaTypeHeaderValue.Parse(file.ContentType ?? MimeTypes.Binary);
                var fileName = file.FileName ?? "file";
                content.Add(part, fileName, fileName);
            }

            // Not disposed: disposing the content would close the caller's streams.
            var message = new HttpRequestMessage(HttpMethod.Post, baseUri + target.Path) { Content = content };
            return SendMessageAsync<TResponse>(message).ConfigureAwait(false).GetAwaiter().GetResult();
        }

        private async Task<TResponse> SendRequestAsync<TResponse>(object request)
        {
            var target = ClientRoute.Resolve(request, null);
            var url = baseUri + target.Path;
            using var message = new HttpRequestMessage(new HttpMethod(target.Verb), url);
            if (target.Verb == "GET" || target.Verb == "DELETE" || target.Verb == "HEAD")
            {
                var query = string.Join("&", ClientRoute.ValuesOf(request, target.RouteProperties)
                    .Select(v => Uri.EscapeDataString(v.Key) + "=" + Uri.EscapeDataString(v.Value)));
                if (query.Length > 0)
                {
                    message.RequestUri = new Uri(url + (url.Contains('?') ? "&" : "?") + query);
                }
            }
            else
            {
                var json = JsonSerializer.SerializeToString(request, request.GetType());
                message.Content = new StringContent(json, Encoding.UTF8, MimeTypes.Json);
            }

            return await SendMessageAsync<TResponse>(message).ConfigureAwait(false);
        }

        private async Task<TResponse> SendMessageAsync<TResponse>(HttpRequestMessage message)
        {
            message.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue(MimeTypes.Json));
            using var response = await httpClient.SendAsync(message).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                throw await CreateExceptionAsync(response).ConfigureAwait(false);
            }

            if (typeof(TResponse) == typeof(byte[]))
            {
                return (TResponse)(object)await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
            }

            var body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            if (typeof(TResponse) == typeof(string))
            {
                return (TResponse)(object)body;
            }

            return string.IsNullOrWhiteSpace(body) ? default : JsonSerializer.DeserializeFromString<TResponse>(body);
        }

        private static async Task<WebServiceException> CreateExceptionAsync(HttpResponseMessage response)
        {
            var body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            ResponseStatus status = null;
            if (body.TrimStart().StartsWith("{", StringComparison.Ordinal))
            {
                try
                {
                    status = JsonSerializer.DeserializeFromString<ErrorResponse>(body)?.ResponseStatus;
                }
                catch (Exception)
                {
                    // Not an error response; the body stays the message.
                }
            }

            var errorMessage = status?.Message ?? (string.IsNullOrWhiteSpace(body) ? response.ReasonPhrase : body);
            return new WebServiceException(errorMessage ?? response.StatusCode.ToString())
            {
                StatusCode = (int)response.StatusCode,
                ErrorCode = status?.ErrorCode ?? response.StatusCode.ToString(),
            };
        }

        /// <summary>Asks HttpClient.DefaultProxy on every request, so a later change of it applies here too.</summary>
        private sealed class DefaultProxy : IWebProxy
        {
            public ICredentials Credentials
            {
                get => HttpClient.DefaultProxy.Credentials;
                set => HttpClient.DefaultProxy.Credentials = value;
            }

            public Uri GetProxy(Uri destination) => HttpClient.DefaultProxy.GetProxy(destination);

            public bool IsBypassed(Uri host) => HttpClient.DefaultProxy.IsBypassed(host);
        }
    }

    public class JsonServiceClient : ServiceClientBase
    {
        public JsonServiceClient(string baseUrl)
            : base(baseUrl)
        {
        }
    }

    /// <summary>Where a client sends a request DTO: verb, path, and which properties the path took.</summary>
    internal sealed class ClientRoute
    {
        private ClientRoute(string verb, string path, HashSet<string> routeProperties)
        {
            Verb = verb;
            Path = path;
            RouteProperties = routeProperties;
        }

        public string Verb { get; }

        public string Path { get; }

        public HashSet<string> RouteProperties { get; }

        /// <summary>
        /// The route whose placeholders are all set (the most placeholders first; one that allows the
        /// wanted verb first). The verb: the wanted one, else IGet/IPost, else the route's first, else POST.
        /// </summary>
        public static ClientRoute Resolve(object request, string wantedVerb)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            var type = request.GetType();
            var properties = DtoProperties.Get(type);
            string ValueOf(string name) =>
                properties.TryGetValue(name, out var property) ? ToText(property.GetValue(request)) : null;

            var verbHint = wantedVerb ?? (request is IGet ? "GET" : request is IPost ? "POST" : null);
            var route = RoutePattern.ForType(type)
                .Where(r => r.VariableNames.All(name => !string.IsNullOrEmpty(ValueOf(name))))
                .OrderByDescending(r => verbHint != null && r.AllowsVerb(verbHint))
                .ThenByDescending(r => r.VariableNames.Count())
                .ThenByDescending(r => r.LiteralCount)
                .FirstOrDefault();
            if (route == null)
            {
                // No [Route] can be filled in: the predefined route takes the whole DTO.
                return new ClientRoute("POST", PredefinedPath(type), new HashSet<string>());
            }

            var verb = verbHint != null && route.AllowsVerb(verbHint) ? verbHint : route.Verbs?.First() ?? verbHint ?? "POST";
            var routeProperties = new HashSet<string>(route.VariableNames, StringComparer.OrdinalIgnoreCase);
            return new ClientRoute(verb, route.Format(ValueOf), routeProperties);
        }

        public static string PredefinedPath(Type requestType) => "/json/reply/" + requestType.Name;

        /// <summary>The request's set properties (except the route's) as strings for a query or a form.</summary>
        public static IEnumerable<KeyValuePair<string, string>> ValuesOf(object request, HashSet<string> excluded)
        {
            foreach (var property in DtoProperties.Get(request.GetType()).Values)
            {
                if (excluded.Contains(property.Name))
                {
                    continue;
                }

                var text = ToText(property.GetValue(request));
                if (text != null)
                {
                    yield return new KeyValuePair<string, string>(property.Name, text);
                }
            }
        }

        /// <summary>
        /// A value as text: strings as they are, lists of simple values comma-separated (JSON if a value
        /// has a comma), other objects as JSON, simple values in ServiceStack.Text's form. Null and empty
        /// lists give null.
        /// </summary>
        private static string ToText(object value)
        {
            switch (value)
            {
                case null:
                    return null;
                case string text:
                    return text;
                case byte[] bytes:
                    return Convert.ToBase64String(bytes);
                case bool flag:
                    return flag ? "true" : "false";
                case Enum _:
                    return value.ToString();
                case IEnumerable items when !(value is IDictionary):
                    var list = items.Cast<object>().ToList();
                    if (list.Count == 0)
                    {
                        return null;
                    }

                    var texts = list.All(i => i != null && IsSimple(i.GetType())) ? list.Select(ToText).ToList() : null;
                    return texts != null && texts.All(t => !t.Contains(','))
                        ? string.Join(",", texts)
                        : JsonSerializer.SerializeToString(value, value.GetType());
                default:
                    return IsSimple(value.GetType())
                        ? TypeSerializer.SerializeToString(value, value.GetType())
                        : JsonSerializer.SerializeToString(value, value.GetType());
            }
        }

        private static bool IsSimple(Type type) =>
            type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime)
            || type == typeof(DateTimeOffset) || type == typeof(Guid) || type == typeof(TimeSpan);
    }
}

// Stand-in for ServiceStack's request handling, written from this project's callers (AppHost, the
// services, their results and error handlers): not ServiceStack's own code. The middleware that
// UseServiceStack adds: route, authenticate, bind, call the service, write the answer.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using ServiceStack.Auth;
using ServiceStack.Text;

namespace ServiceStack
{
    internal sealed class ServiceRequestHandler
    {
        private static readonly ConcurrentDictionary<Type, PropertyInfo[]> InjectableProperties =
            new ConcurrentDictionary<Type, PropertyInfo[]>();

        private readonly ServiceStackHost host;

        public ServiceRequestHandler(ServiceStackHost host)
        {
            this.host = host;
        }

        public async Task HandleAsync(HttpContext context, RequestDelegate next)
        {
            var match = host.Routes.Match(context.Request.Method, context.Request.Path.Value ?? "/");
            if (match == null)
            {
                await next(context);
                return;
            }

            var request = new NetCoreRequest(host, context, match.Operation.RequestType.Name);
            try
            {
                if (match.Operation.RequiresAuthentication(match.Method) && !AuthFeature.IsAuthenticated(request))
                {
                    await WriteResultAsync(request, ErrorUtils.CreateErrorResult(401, "Unauthorized", "Not Authenticated"), isError: true);
                    return;
                }

                var dto = await RequestBinder.BindAsync(request, match, context.RequestAborted);

                object result;
                var isError = false;
                try
                {
                    result = await InvokeServiceAsync(request, match, dto);
                }
                catch (Exception e)
                {
                    result = HandleServiceException(request, dto, e);
                    isError = true;
                }

                await WriteResultAsync(request, result, isError);
            }
            catch (Exception e)
            {
                await HandleUncaughtExceptionAsync(request, e);
            }
        }

        private async Task<object> InvokeServiceAsync(NetCoreRequest request, RouteMatch match, object dto)
        {
            var services = request.RequestServices;
            var service = (Service)ActivatorUtilities.CreateInstance(services, match.Operation.ServiceType);
            try
            {
                foreach (var property in InjectableProperties.GetOrAdd(match.Operation.ServiceType, FindInjectableProperties))
                {
                    var value = host.Container.TryResolve(property.PropertyType, services);
                    if (value != null)
                    {
                        property.SetValue(service, value);
                    }
                }

                service.Request = request;

                var method = match.Method;
                var returned = method.Invoke(service, BindingFlags.DoNotWrapExceptions, null, new[] { dto }, null);
                if (returned is Task task)
                {
                    await task;
                    return method.ReturnType.IsGenericType
                        ? method.ReturnType.GetProperty(nameof(Task<object>.Result)).GetValue(task)
                        : null;
                }

                return returned;
            }
            finally
            {
                (service as IDisposable)?.Dispose();
            }
        }

        /// <summary>Public settable reference-type properties of the service (not Service's own).</summary>
        private static PropertyInfo[] FindInjectableProperties(Type serviceType) =>
            serviceType.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.SetMethod != null && p.SetMethod.IsPublic && p.GetIndexParameters().Length == 0)
                .Where(p => p.DeclaringType != typeof(Service))
                .Where(p => !p.PropertyType.IsValueType && p.PropertyType != typeof(string) && p.PropertyType != typeof(object))
                .ToArray();

        private object HandleServiceException(NetCoreRequest request, object dto, Exception exception)
        {
            object response = null;
            foreach (var handler in host.ServiceExceptionHandlers)
            {
                response = handler(request, dto, exception);
                if (response != null)
                {
                    break;
                }
            }

            response ??= dto.CreateErrorResponse(exception);
            return response is HttpResult
                ? response
                : new HttpResult(response, ErrorUtils.StatusCodeFor(exception));
        }

        private async Task HandleUncaughtExceptionAsync(NetCoreRequest request, Exception exception)
        {
            var response = request.OriginalRequest.HttpContext.Response;
            if (request.OriginalRequest.HttpContext.RequestAborted.IsCancellationRequested)
            {
                return;
            }

            if (response.HasStarted)
            {
                // Too late for an error answer: let the server abort the connection.
                ExceptionDispatchInfo.Capture(exception).Throw();
            }

            response.Clear();
            if (host.UncaughtExceptionHandlers.Count == 0)
            {
                await WriteResultAsync(request, ErrorUtils.CreateErrorResult(exception), isError: true);
                return;
            }

            foreach (var handler in host.UncaughtExceptionHandlers)
            {
                handler(request, new NetCoreResponse(response), request.OperationName, exception);
            }
        }

        /// <summary>
        /// Writes a result: an HttpResult gives the status around its Response; no body gives 204;
        /// byte[] and Stream are written as application/octet-stream, a string as text/plain, anything
        /// else as JSON (camelCase when the host config says so).
        /// </summary>
        private async Task WriteResultAsync(NetCoreRequest request, object result, bool isError = false)
        {
            var response = request.OriginalRequest.HttpContext.Response;
            var statusCode = 200;

            if (result is HttpResult httpResult)
            {
                statusCode = httpResult.StatusCode;
                result = httpResult.Response;
            }

            if (isError && !host.Config.WriteErrorsToResponse)
            {
                result = null;
            }

            if (result == null)
            {
                response.StatusCode = statusCode == 200 ? 204 : statusCode;
                return;
            }

            response.StatusCode = statusCode;
            switch (result)
            {
                case byte[] bytes:
                    response.ContentType = MimeTypes.Binary;
                    response.ContentLength = bytes.Length;
                    await response.Body.WriteAsync(bytes, 0, bytes.Length);
                    break;
                case Stream stream:
                    response.ContentType = MimeTypes.Binary;
                    await using (stream)
                    {
                        await stream.CopyToAsync(response.Body);
                    }

                    break;
                case string text:
                    response.ContentType = "text/plain; charset=utf-8";
                    await response.WriteAsync(text);
                    break;
                // In this stub every other result is written as JSON, whatever the Accept header
                // or format asks for, unlike ServiceStack, which picks JSON, XML, CSV or JSV by
                // content negotiation.
                default:
                    var json = host.Config.UseCamelCase
                        ? result.ToJson(config => config.TextCase = TextCase.CamelCase)
                        : JsonSerializer.SerializeToString(result, result.GetType());
                    response.ContentType = "application/json; charset=utf-8";
                    await response.WriteAsync(json);
                    break;
            }
        }
    }
}

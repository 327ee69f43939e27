using Microsoft.AspNetCore.SignalR;
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;

namespace Solterix.SignalR.ClientRpc
{
    /// <summary>
    /// Matches client replies to waiting callers by request id.
    /// </summary>
    public class ClientRpcService : IClientRpcService
    {
        /// <summary>
        /// Active requests are store here; every access locks it, since calls and replies come on different threads
        /// </summary>
        private Dictionary<string, IClientRpcRequestContext> _activeRequests = new Dictionary<string, IClientRpcRequestContext>();

       /// <summary>
       /// Default request timeout
       /// </summary>
        public TimeSpan DefaultRequestTimeout { get; set; } = TimeSpan.FromMilliseconds(30000);

        /// <summary>
        /// Send the request to the connected SignalR client, this method will await the call and return the response object,
        /// making is possible to create the illusion of a method call.
        /// </summary>
        /// <typeparam name="TRequest">the request</typeparam>
        /// <typeparam name="TResponse">the response</typeparam>
        /// <param name="clientProxy"></param>
        /// <param name="request"></param>
        /// <returns></returns>
        public Task<TResponse> InvokeClientMethod<TRequest, TResponse>(IClientProxy clientProxy, TRequest request) where TRequest : ClientRpcRequest where TResponse : ClientRpcResponse
        {
            // Uses DefaultRequestTimeout, which is 30 seconds unless changed.
            return InvokeClientMethod<TRequest, TResponse>(clientProxy, request, DefaultRequestTimeout);
        }

        /// <summary>
        /// Send the request to the connected SignalR client, this method will await the call and return the response object,
        /// making is possible to create the illusion of a method call.
        /// </summary>
        /// <typeparam name="TRequest">the request</typeparam>
        /// <typeparam name="TResponse">the response</typeparam>
        /// <param name="clientProxy"></param>
        /// <param name="request"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public async Task<TResponse> InvokeClientMethod<TRequest, TResponse>(IClientProxy clientProxy, TRequest request, TimeSpan timeout) where TRequest : ClientRpcRequest where TResponse : ClientRpcResponse
        {
            // A new context for each call; it completes only through HandleResponse.
            ClientRpcRequestContext<TRequest, TResponse> context = new ClientRpcRequestContext<TRequest, TResponse>();

            // Registered before sending so a fast reply can find it; a duplicate request id makes
            // Add throw.
            lock (_activeRequests) _activeRequests.Add(request.RequestId, context);

            var method = SignalREventData.GetEventName(request);

            try
            {
                await clientProxy.SendAsync(method, request);

                return await context.WaitForResponse(timeout);
            }
            finally
            {
                // Always removes the entry once the call ends, whether by reply, timeout or error.
                lock (_activeRequests) _activeRequests.Remove(request.RequestId);
            }
        }

        /// <summary>
        /// Handle response made externally from the connected SignalR client. This method connects with the awaited 
        /// <see cref="InvokeClientMethod{TRequest, TResponse}(IClientProxy, TRequest)"/> method.
        /// </summary>
        /// <param name="response"></param>
        public void HandleResponse(JsonElement response)
        {
            string requestId;

            // Accepts camel-case or Pascal-case property names, the camel-case one taken first.
            if (response.TryGetProperty("requestId", out JsonElement requestIdProp))
            {
                requestId = requestIdProp.ToString();
            }
            else if (response.TryGetProperty("RequestId", out JsonElement requestIdProp2))
            {
                requestId = requestIdProp2.ToString();
            }
            else
            {
                // A reply without an id throws back to the client that invoked the hub method.
                throw new Exception("Missing RequestId in response");
            }

            // JsonElement.ToString returns a string even for a JSON null, so this branch never
            // returns early.
            if (requestId == null)
            {
                return;
            }

            // Replies to unknown or already finished requests are silently dropped.
            IClientRpcRequestContext requestContext;
            lock (_activeRequests) _activeRequests.TryGetValue(requestId, out requestContext);
            if (requestContext != null)
            {
                requestContext.OnResponse(response);
            }
        }
    }
}

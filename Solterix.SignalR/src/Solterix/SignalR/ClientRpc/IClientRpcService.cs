using Microsoft.AspNetCore.SignalR;
using System;
using System.Threading.Tasks;

namespace Solterix.SignalR.ClientRpc
{
    /// <summary>
    /// Sends requests to a client and awaits correlated replies; registered as a singleton.
    /// </summary>
    public interface IClientRpcService
    {
        /// <summary>
        /// Send the request to the connected SignalR client, this method will await the call and return the response object,
        /// making is possible to create the illusion of a method call.
        /// </summary>
        /// <typeparam name="TRequest">the request</typeparam>
        /// <typeparam name="TResponse">the response</typeparam>
        /// <param name="clientProxy"></param>
        /// <param name="request"></param>
        /// <returns></returns>
        Task<TResponse> InvokeClientMethod<TRequest, TResponse>(IClientProxy clientProxy, TRequest request) where TRequest : ClientRpcRequest where TResponse : ClientRpcResponse;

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
        Task<TResponse> InvokeClientMethod<TRequest, TResponse>(IClientProxy clientProxy, TRequest request, TimeSpan timeout) where TRequest : ClientRpcRequest where TResponse : ClientRpcResponse;

        /// <summary>
        /// Handle response made externally from the connected SignalR client
        /// </summary>
        /// <param name="response"></param>
        void HandleResponse(System.Text.Json.JsonElement response);
    }
}

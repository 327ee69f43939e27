using Solterix.SignalR.ClientRpc;
using System;
using System.Threading.Tasks;

namespace ToolboxService.ServiceInterface.SignalR
{
    /// <summary>
    /// Calls and broadcasts without a proxy argument; the target client is chosen by the
    /// implementation.
    /// </summary>
    public interface ISignalRClientManager
    {
        /// <summary>
        /// Invoke a client rpc method, await the response. See <see cref="IClientRpcService"/>
        /// </summary>
        Task<TResponse> InvokeClientMethod<TRequest, TResponse>(TRequest request)
            where TRequest : ClientRpcRequest
            where TResponse : ClientRpcResponse;

        /// <summary>
        /// Invoke a client rpc method, await the response. See <see cref="IClientRpcService"/>
        /// </summary>
        Task<TResponse> InvokeClientMethod<TRequest, TResponse>(TRequest request, TimeSpan timeout)
            where TRequest : ClientRpcRequest
            where TResponse : ClientRpcResponse;

        /// <summary>
        /// Broadcast an event to all connected SignalR clients
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="eventData"></param>
        /// <returns></returns>
        Task Broadcast<T>(T eventData);

        /// <summary>
        /// Broadcast an event to all connected SignalR clients
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="method"></param>
        /// <param name="eventData"></param>
        /// <returns></returns>
        Task Broadcast<T>(string method, T eventData);
    }
}

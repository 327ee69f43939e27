using System;
using System.Text.Json;
using System.Threading.Tasks;

namespace Solterix.SignalR.ClientRpc
{
    /// <summary>
    /// Holds one pending RPC call until its reply arrives or the wait times out.
    /// </summary>
    internal class ClientRpcRequestContext<TRequest, TResponse> : IClientRpcRequestContext
        where TRequest : ClientRpcRequest
        where TResponse : ClientRpcResponse
    {
        /// <summary>
        /// SignalR Client Rpc request event uses an awaite/async actions. This is the implementation to satisfy this requirement.
        /// </summary>
        private TaskCompletionSource<TResponse> _taskCompletionSource = new TaskCompletionSource<TResponse>(TaskCreationOptions.RunContinuationsAsynchronously);

        /// <summary>
        /// Wait for a SignalR Client Rpc response. This will await a complete fake method call that will return the response.
        /// </summary>
        /// <param name="timeout"></param>
        /// <returns></returns>
        /// <exception cref="TaskCanceledException"></exception>
        public async Task<TResponse> WaitForResponse(TimeSpan timeout)
        {
            // Simulate a method which return a value
            if (await Task.WhenAny(_taskCompletionSource.Task, Task.Delay(timeout)) != _taskCompletionSource.Task)
            {
                // Waits without holding a thread; hitting the timeout surfaces as a cancellation.
                throw new TaskCanceledException();
            }

            // The task has already completed here, so this await returns at once.
            return await _taskCompletionSource.Task;
        }

        /// <summary>
        /// When a response arrives, this method is called internally to complete the method call, see <see cref="WaitForResponse(TimeSpan)"/>
        /// </summary>
        /// <param name="response"></param>
        public void OnResponse(JsonElement response)
        {
            // The raw JSON is re-read into the concrete response type, so extra reply fields are
            // allowed.
            var responseRawText = response.GetRawText();

            // SetResult throws if the same request id receives a second reply.
            _taskCompletionSource.SetResult(JsonSerializer.Deserialize<TResponse>(responseRawText, new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true,
            }));
        }
    }
}

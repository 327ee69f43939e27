/*
 * Tests the Solterix SignalR helpers: calling a method on a client and awaiting its answer, and
 * deriving event names from the SignalREvent attribute. ClientRpcService sends a request through
 * an IClientProxy and completes the call when HandleResponse receives JSON carrying the same
 * requestId. FakeClient stands in for the connection, records each send and can answer back
 * through the service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR;
using Solterix.SignalR;
using Solterix.SignalR.Attributes;
using Solterix.SignalR.ClientRpc;
using Xunit;

namespace DalmeRia.Tests.Solterix;

public class SignalRTests
{
    /// <summary>
    /// Name sets the event name sent to clients; when it is left out, the class name is used.
    /// </summary>
    [SignalREvent(Name = "askUser")]
    public class AskUser : ClientRpcRequest
    {
        public string Question { get; set; }
    }

    public class UserAnswer : ClientRpcResponse
    {
        public bool Allowed { get; set; }
    }

    [SignalREvent]
    public class Unnamed : SignalREventData
    {
    }

    public class NoAttribute : SignalREventData
    {
    }

    /// <summary>
    /// A connected client: records what it is sent and may answer through the service.
    /// </summary>
    private class FakeClient : IClientProxy
    {
        public readonly List<(string Method, object Arg)> Sent = new();
        /// <summary>
        /// By default the client answers nothing, which lets a call run into its timeout.
        /// </summary>
        public Action<AskUser> OnRequest = _ => { };

        public Task SendCoreAsync(string method, object[] args, CancellationToken cancellationToken = default)
        {
            // The lock is needed because the concurrent test sends from many threads at once, and
            // the cast means this fake handles only AskUser requests.
            lock (Sent) Sent.Add((method, args[0]));
            OnRequest((AskUser)args[0]);
            return Task.CompletedTask;
        }
    }

    private static JsonElement Json(string json) => JsonDocument.Parse(json).RootElement;

    [Fact]
    public async Task InvokeClientMethod_ReturnsTheClientsReply()
    {
        var service = new ClientRpcService();
        var client = new FakeClient();
        // The reply comes on another task after a delay, so the call must wait for HandleResponse.
        // The requestId is read from the sent request, so the service must set it before sending.
        client.OnRequest = request => Task.Run(async () =>
        {
            await Task.Delay(50);
            service.HandleResponse(Json($"{{\"requestId\":\"{request.RequestId}\",\"allowed\":true}}"));
        });

        var answer = await service.InvokeClientMethod<AskUser, UserAnswer>(client, new AskUser { Question = "?" }, TimeSpan.FromSeconds(5));

        Assert.True(answer.Allowed);
        Assert.Equal("askUser", client.Sent[0].Method);
    }

    [Fact]
    public async Task InvokeClientMethod_ManyCallsAtOnce_EachGetsItsReply()
    {
        var service = new ClientRpcService();
        var client = new FakeClient();
        // A reply may arrive before SendCoreAsync returns, so each of the 200 calls passes only if
        // its request is registered before sending and matched to its own id.
        client.OnRequest = request => Task.Run(() =>
            service.HandleResponse(Json($"{{\"requestId\":\"{request.RequestId}\",\"allowed\":true}}")));

        var calls = Enumerable.Range(0, 200).Select(_ => Task.Run(() =>
            service.InvokeClientMethod<AskUser, UserAnswer>(client, new AskUser(), TimeSpan.FromSeconds(2))));

        Assert.All(await Task.WhenAll(calls), answer => Assert.True(answer.Allowed));
    }

    [Fact]
    public async Task InvokeClientMethod_WithoutReply_TimesOut()
    {
        var service = new ClientRpcService();

        // With no reply, the 100 ms timeout cancels the wait.
        await Assert.ThrowsAsync<TaskCanceledException>(() =>
            service.InvokeClientMethod<AskUser, UserAnswer>(new FakeClient(), new AskUser(), TimeSpan.FromMilliseconds(100)));
    }

    [Fact]
    public void HandleResponse_WithoutRequestId_Throws()
    {
        // Without a requestId the response cannot be matched to any pending call.
        var exception = Assert.Throws<Exception>(() => new ClientRpcService().HandleResponse(Json("{\"allowed\":true}")));

        Assert.Equal("Missing RequestId in response", exception.Message);
    }

    [Fact]
    public void GetEventName_ComesFromTheAttribute()
    {
        Assert.Equal("askUser", SignalREventData.GetEventName(new AskUser()));
        Assert.Equal(nameof(Unnamed), SignalREventData.GetEventName(new Unnamed()));
        // The type has no attribute, so no event name can be derived and GetEventName throws.
        Assert.Throws<Exception>(() => SignalREventData.GetEventName(new NoAttribute()));
    }
}

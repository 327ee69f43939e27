using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Configuration;
using Serilog;
using Solterix.NetCore;
using Xunit;

namespace DalmeRia.Tests.Program;

[CollectionDefinition(nameof(DalmeRiaFixture))]
public class DalmeRiaCollection : ICollectionFixture<DalmeRiaFixture>
{
}

/// <summary>
/// The DalmeRia program, built as Program.Main builds it after the licence check, against the
/// FENNEDOR stand-in server; a SignalR client on /hub answers the dialogs as the UI does.
/// </summary>
public sealed class DalmeRiaFixture : IAsyncLifetime
{
    private WebApplication _app = null!;

    public string Url { get; } = $"http://127.0.0.1:{CloudServer.FreePort()}";

    public string SettingsFile => Path.Combine(TestEnvironment.RoamingFolder, "DalmeRia", "service.json");

    /// <summary>Calls with the API key from service.json, as the UI makes them.</summary>
    public HttpClient Http { get; private set; } = null!;

    public HubConnection Hub { get; private set; } = null!;

    /// <summary>The UI's answer to the next dialog, from the request it shows.</summary>
    public Func<JsonElement, object> AnswerEncryptionDialog { get; set; } = _ => new { allowEncryption = true };
    public Func<JsonElement, object> AnswerDecryptionDialog { get; set; } = _ => new { allowDecryption = true };

    /// <summary>The service state before and after the UI called ready at start.</summary>
    public string StateAtStart { get; private set; } = "";
    public string StateAfterReady { get; private set; } = "";

    public async Task InitializeAsync()
    {
        Environment.SetEnvironmentVariable("CONF_Kestrel__Endpoints__Http__Url", Url);
        Environment.SetEnvironmentVariable("CONF_App__FennedorApiEndpoint", CloudServer.Instance.Url);

        AppBootstrap.CreateBootstrapLogger();
        AppService.ChangeWorkingDirectory(AppService.BinPath);
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions
        {
            Args = Array.Empty<string>(),
            ContentRootPath = null,
            ApplicationName = "DalmeRia",
        });
        builder.Host.UseSerilog((context, loggerConfiguration) => loggerConfiguration
            .ReadFrom.Configuration(context.Configuration)
            .Enrich.WithProperty("ServiceName", context.Configuration.GetValue("App:ServiceName", ""))
            .Enrich.FromLogContext()
            .Enrich.WithThreadId());
        _app = builder.Build();
        await _app.StartAsync();

        Http = new HttpClient { BaseAddress = new Uri(Url) };
        Http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", ReadSettings().ApiKey);

        Hub = new HubConnectionBuilder().WithUrl(Url + "/hub").Build();
        Hub.On<JsonElement>("showEncryptionDialog", request => Answer(request, AnswerEncryptionDialog(request)));
        Hub.On<JsonElement>("showDecryptionDialog", request => Answer(request, AnswerDecryptionDialog(request)));
        await Hub.StartAsync();

        StateAtStart = await GetState();
        (await Http.GetAsync("/v1/status/ready")).EnsureSuccessStatusCode();
        StateAfterReady = await GetState();
    }

    public record ProxySettings(string Type, string Host, int Port);

    public record Settings(string ApiKey, string ServiceUrl, string ServiceBinPath, ProxySettings ProxySettings);

    public Settings ReadSettings() => JsonSerializer.Deserialize<Settings>(File.ReadAllText(SettingsFile),
        new JsonSerializerOptions { PropertyNameCaseInsensitive = true, Converters = { new System.Text.Json.Serialization.JsonStringEnumConverter() } })!;

    public async Task<string> GetState() =>
        (await Http.GetFromJsonAsync<JsonElement>("/v1/status")).GetProperty("state").GetString()!;

    /// <summary>Replies as the UI does: the dialog's answer with the request id.</summary>
    private Task Answer(JsonElement request, object answer)
    {
        var reply = JsonSerializer.SerializeToElement(answer);
        var fields = JsonSerializer.Deserialize<System.Collections.Generic.Dictionary<string, object>>(reply)!;
        fields["requestId"] = request.GetProperty("requestId").GetString()!;
        return Hub.SendAsync("ClientRpcResponse", fields);
    }

    /// <summary>Posts JSON and gives the JSON answer, failing on an error status.</summary>
    public async Task<JsonElement> Post(string path, object body)
    {
        var response = await Http.PostAsJsonAsync(path, body);
        Assert.True(response.IsSuccessStatusCode, $"{path}: {(int)response.StatusCode} {await response.Content.ReadAsStringAsync()}");
        return response.StatusCode == HttpStatusCode.NoContent ? default : await response.Content.ReadFromJsonAsync<JsonElement>();
    }

    /// <summary>Posts JSON that must fail; gives the error code of the answer.</summary>
    public async Task<string> PostFailing(string path, object body)
    {
        var response = await Http.PostAsJsonAsync(path, body);
        Assert.False(response.IsSuccessStatusCode, path);
        return (await response.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("responseStatus").GetProperty("errorCode").GetString()!;
    }

    public async Task DisposeAsync()
    {
        await Hub.DisposeAsync();
        await _app.StopAsync();
    }
}

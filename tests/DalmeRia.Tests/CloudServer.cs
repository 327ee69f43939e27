/*
 * Runs a test server as a separate dotnet process on a loopback port and shares it through a
 * lazily created singleton. The server is seeded from a JSON data file that holds one
 * organization, whose master PGP key pair is generated fresh on each run. The constructor writes
 * that file, starts the process, collects registration PINs from its console output and blocks
 * until the status endpoint answers. Tests then read PINs through GetPin, which polls what has
 * been collected so far.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Solterix.Pgp;

namespace DalmeRia.Tests;

/// <summary>
/// The FENNEDOR stand-in server, started once per test run as its own process on 127.0.0.1,
/// with one organization (master key, members, trusted domain) and one product version.
/// </summary>
internal sealed class CloudServer
{
    public const string OrgId = "org-1";
    public const string MasterUserId = "master@acme.example";
    public const string MasterPassword = "master-password";

    /// <summary>
    /// Lazy's default thread-safe mode runs the constructor once, on the first read of Instance, so
    /// tests running in parallel share one server process.
    /// </summary>
    private static readonly Lazy<CloudServer> _instance = new(() => new CloudServer());

    public static CloudServer Instance => _instance.Value;

    private readonly Process _process;
    /// <summary>
    /// Keyed by address; a later PIN line for the same address overwrites the earlier value.
    /// </summary>
    private readonly ConcurrentDictionary<string, string> _pins = new();

    public string Url { get; }

    public PgpKeyGenerator MasterKey { get; } = new();

    private CloudServer()
    {
        // The key rings must exist before the data file is written, because both are embedded in
        // it.
        MasterKey.GenerateKeyRingWithRsaKeys(MasterUserId, MasterPassword);
        var dataFile = Path.Combine(TestEnvironment.Home, "cloud-data.json");
        // The $$ raw string keeps single braces as literal JSON and interpolates only inside
        // double braces; Quote JSON-escapes the armored key text so it fits in a string value.
        File.WriteAllText(dataFile, $$"""
            {
              "Organizations": [{
                "Id": "{{OrgId}}", "Name": "Acme",
                "MasterKeys": { "PgpPublicKey": {{Quote(PgpUtils.SavePublicKeyToString(MasterKey.PublicKeyRing))}},
                                "PgpSecretKey": {{Quote(PgpUtils.SaveSecretKeyToString(MasterKey.SecretKeyRing))}} },
                "Members": [ { "Id": 1, "Name": "admin@acme.example", "Roles": ["Admin"] },
                             { "Id": 2, "Name": "member@acme.example", "Roles": ["User"] },
                             { "Id": 3, "Name": "new@acme.example", "Roles": ["User"] } ],
                "TrustedDomains": [ { "Id": "1", "Domain": "acme.example" } ]
              }],
              "Products": [ { "ProductCode": "DALMERIA", "UpdateChannel": "Stable", "Version": "2.1.0", "InstallerSource": "dalmeria-2.1.0.pkg" } ]
            }
            """);

        Url = $"http://127.0.0.1:{FreePort()}";
        _process = Process.Start(new ProcessStartInfo("dotnet")
        {
            ArgumentList = { Path.Combine(AppContext.BaseDirectory, "FennedorServer.dll"), "--urls", Url, "--Data", dataFile },
            RedirectStandardOutput = true,
            UseShellExecute = false,
        })!;
        _process.OutputDataReceived += (_, e) =>
        {
            // e.Data is null once the output stream closes, so an empty string is matched instead.
            var match = Regex.Match(e.Data ?? "", @"Registration PIN for (\S+): (\d+)");
            if (match.Success)
            {
                _pins[match.Groups[1].Value] = match.Groups[2].Value;
            }
        };
        _process.BeginOutputReadLine();
        // Kill(true) ends the whole process tree, so the server does not outlive the test run.
        AppDomain.CurrentDomain.ProcessExit += (_, _) => _process.Kill(true);
        WaitUntilAnswering();
    }

    /// <summary>
    /// The registration PIN that the server wrote to its console for the address.
    /// </summary>
    public string GetPin(string address)
    {
        // Output arrives asynchronously, so this waits at most 50 × 100 ms = 5 s; if the address
        // is still missing, the indexer below throws KeyNotFoundException.
        for (var i = 0; i < 50 && !_pins.ContainsKey(address); i++)
        {
            Thread.Sleep(100);
        }
        return _pins[address];
    }

    private void WaitUntilAnswering()
    {
        using var http = new HttpClient();
        // Up to 300 tries with 100 ms pauses, about 30 s plus request time; a refused connection
        // or a non-success status both count as not answering yet.
        for (var i = 0; i < 300; i++)
        {
            try
            {
                http.GetAsync(Url + "/session/status").Result.EnsureSuccessStatusCode();
                return;
            }
            catch (Exception)
            {
                Thread.Sleep(100);
            }
        }
        throw new InvalidOperationException("The FENNEDOR stand-in server did not start");
    }

    private static string Quote(string text) => System.Text.Json.JsonSerializer.Serialize(text);

    public static int FreePort()
    {
        // Port 0 lets the OS pick a free port; the listener is stopped again so the server can
        // bind that port through --urls.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}

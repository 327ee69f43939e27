/*
 * Tests the jobs of DalmeRia's local HTTP API through the shared DalmeRiaFixture, which runs one
 * service for the whole collection. Accounts are created on CloudServer with
 * FennedorClientTests.CreateAccount and then signed in to the service through its session
 * endpoint. Mail is written to temp files by WriteMail. Encrypt and decrypt jobs take file paths
 * and answer with the paths of their output files. Because all tests share the fixture, addresses
 * come from Unique, and any change to the fixture's dialog answer is put back in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using DalmeRia.Tests.Fennedor;
using Fennedor.Client;
using Fennedor.Common;
using MimeKit;
using Xunit;

namespace DalmeRia.Tests.Program;

/// <summary>
/// The jobs of the local API, called over HTTP as the UI calls them.
/// </summary>
[Collection(nameof(DalmeRiaFixture))]
public class DalmeRiaJobTests
{
    /// <summary>
    /// xUnit injects the fixture shared by every class in the DalmeRiaFixture collection.
    /// </summary>
    private readonly DalmeRiaFixture _service;

    public DalmeRiaJobTests(DalmeRiaFixture service)
    {
        _service = service;
    }

    private static string Unique(string name) => $"{name}-{Guid.NewGuid():N}@mail.example";

    /// <summary>An account on the FENNEDOR server, signed in to the service.</summary>
    private async Task<string> SignedInAccount(string name)
    {
        var address = Unique(name);
        // The account is made on the server first, so the service can sign in with it.
        await FennedorClientTests.CreateAccount(address, "password");
        var session = await _service.Post("/v1/sessions/authenticate", new { username = address, password = "password" });
        Assert.True(session.GetProperty("isAuthenticated").GetBoolean());
        return address;
    }

    private static string WriteMail(string from, string to, string subject)
    {
        // A minimal MIME mail with From, To, Subject and a plain text body, written to a temp file
        // whose path is returned.
        var message = new MimeMessage();
        message.From.Add(MailboxAddress.Parse(from));
        message.To.Add(MailboxAddress.Parse(to));
        message.Subject = subject;
        message.Body = new TextPart("plain") { Text = "Hello " + to };
        var fileName = Path.GetTempFileName();
        message.WriteTo(fileName);
        return fileName;
    }

    [Fact]
    public void StartUp_WritesTheSettingsAndMigratesTheLegacyOnes()
    {
        // The fixture has already started the service, so the settings file reflects start-up: the
        // service URL, its bin path, a non-empty API key and the proxy host carried over from
        // legacy settings.
        var settings = _service.ReadSettings();

        Assert.Equal(_service.Url, settings.ServiceUrl);
        Assert.Equal(AppContext.BaseDirectory, settings.ServiceBinPath);
        Assert.False(string.IsNullOrEmpty(settings.ApiKey));
        Assert.Equal("proxy.legacy.example", settings.ProxySettings.Host);
        // The device id file holds the legacy value after migration.
        Assert.Equal("legacy-device-42", File.ReadAllText(Path.Combine(TestEnvironment.RoamingFolder, "DalmeRia", "deviceid")));
    }

    [Fact]
    public async Task Status_GoesFromStartingToReadyOnce()
    {
        // The states were captured by the fixture before and after its own ready call.
        Assert.Equal("Starting", _service.StateAtStart);
        Assert.Equal("Ready", _service.StateAfterReady);
        // A second ready call is answered with 500, so the move to Ready happens once.
        Assert.Equal(HttpStatusCode.InternalServerError, (await _service.Http.GetAsync("/v1/status/ready")).StatusCode);

        // The api prefix reaches the same handler; an unknown path is not found.
        Assert.Equal("Ready", (await _service.Http.GetFromJsonAsync<JsonElement>("/api/v1/status")).GetProperty("state").GetString());
        // An unknown path under the same prefix gives 404.
        Assert.Equal(HttpStatusCode.NotFound, (await _service.Http.GetAsync("/v1/no-such-path")).StatusCode);
    }

    [Fact]
    public async Task Authentication_TakesTheApiKeyOrFennedorCredentials()
    {
        // Without the bearer API key, the proxy settings endpoint answers 401.
        var anonymous = new HttpClient { BaseAddress = new Uri(_service.Url) };
        Assert.Equal(HttpStatusCode.Unauthorized, (await anonymous.GetAsync("/v1/settings/proxy")).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await _service.Http.GetAsync("/v1/settings/proxy")).StatusCode);

        var address = Unique("user");
        await FennedorClientTests.CreateAccount(address, "password");
        // The wrong password is refused. After a successful sign-in, the same HttpClient keeps the
        // session cookie, since the default handler stores cookies, and the next call gets 200.
        Assert.Equal(HttpStatusCode.Unauthorized,
            (await anonymous.PostAsJsonAsync("/auth/credentials", new { userName = address, password = "wrong" })).StatusCode);
        (await anonymous.PostAsJsonAsync("/auth/credentials", new { userName = address, password = "password" })).EnsureSuccessStatusCode();
        Assert.Equal(HttpStatusCode.OK, (await anonymous.GetAsync("/v1/settings/proxy")).StatusCode);
    }

    [Fact]
    public async Task ProxySettings_AreSetReadAndChecked()
    {
        // Host and port are stored and returned even though the type is NoProxy.
        await _service.Post("/v1/settings/proxy", new { type = "NoProxy", host = "proxy.example", port = 8080 });

        var proxy = await _service.Http.GetFromJsonAsync<JsonElement>("/v1/settings/proxy");
        Assert.Equal("NoProxy", proxy.GetProperty("type").GetString());
        Assert.Equal(8080, proxy.GetProperty("port").GetInt32());

        await _service.Post("/v1/settings/check-proxy-connection", new { type = "NoProxy" });
        // The port comes from CloudServer.FreePort, so nothing is expected to listen there, and
        // the check must fail.
        await _service.PostFailing("/v1/settings/check-proxy-connection", new { type = "CustomProxy", host = "127.0.0.1", port = CloudServer.FreePort() });
    }

    [Fact]
    public async Task Registration_CreatesAnAccountThatCanSignIn()
    {
        var address = Unique("new");
        var other = Unique("other");

        // Two registrations are started before either completes; each PIN is read from the server
        // with GetPin.
        await _service.Post("/v1/accounts/register", new { address });
        await _service.Post("/v1/accounts/register", new { address = other });
        var pin = CloudServer.Instance.GetPin(address);
        await _service.Post("/v1/accounts/validate-verifier", new { address, registrationVerifier = pin });
        await _service.Post("/v1/accounts/create", new { address, password = "password", registrationPin = pin });

        var session = await _service.Post("/v1/sessions/authenticate", new { username = address, password = "password" });
        Assert.True(session.GetProperty("isAuthenticated").GetBoolean());

        // The registration begun at the same time goes on after the first one ended.
        var otherPin = CloudServer.Instance.GetPin(other);
        await _service.Post("/v1/accounts/validate-verifier", new { address = other, registrationVerifier = otherPin });
        await _service.Post("/v1/accounts/create", new { address = other, password = "password", registrationPin = otherPin });
    }

    [Fact]
    public async Task Sessions_AreOpenedListedAndClosed()
    {
        var address = Unique("session");
        await FennedorClientTests.CreateAccount(address, "password");

        // A wrong password fails, and the right one then opens the session.
        await _service.PostFailing("/v1/sessions/authenticate", new { username = address, password = "wrong" });
        await _service.Post("/v1/sessions/authenticate", new { username = address, password = "password" });

        // One session is read by username, and then the list of all sessions is read.
        var session = await _service.Http.GetFromJsonAsync<JsonElement>($"/v1/session?username={address}");
        Assert.True(session.GetProperty("isAuthenticated").GetBoolean());
        var sessions = await _service.Http.GetFromJsonAsync<JsonElement>("/v1/sessions");
        Assert.Contains(address, sessions.EnumerateArray().Select(x => x.GetProperty("username").GetString()));

        // After logout, the address no longer appears in the session list.
        await _service.Post("/v1/sessions/logout", new { username = address });
        sessions = await _service.Http.GetFromJsonAsync<JsonElement>("/v1/sessions");
        Assert.DoesNotContain(address, sessions.EnumerateArray().Select(x => x.GetProperty("username").GetString()));
    }

    [Fact]
    public async Task Mailboxes_ListTheSentMail()
    {
        var alice = await SignedInAccount("alice");
        var bob = await SignedInAccount("bob");
        // mailData is the raw MIME file, sent as a JSON byte array, which System.Text.Json writes
        // as base64.
        await _service.Post("/v1/mailboxes/mails/send", new { username = alice, recipients = new[] { bob }, mailData = File.ReadAllBytes(WriteMail(alice, bob, "listed")) });

        // The filter "list" finds the subject "listed", and total counts the matching rows.
        var inbox = await _service.Post("/v1/mailboxes/inbox", new { username = bob, filter = "list" });
        Assert.Equal(1, inbox.GetProperty("total").GetInt32());
        Assert.Equal(alice, inbox.GetProperty("data")[0].GetProperty("sender").GetString());
        var outbox = await _service.Post("/v1/mailboxes/outbox", new { username = alice });
        Assert.Equal("listed", outbox.GetProperty("data")[0].GetProperty("subject").GetString());
    }

    [Fact]
    public async Task Mails_AreSentReadDecryptedAndDeleted()
    {
        var alice = await SignedInAccount("alice");
        var bob = await SignedInAccount("bob");
        var mail = File.ReadAllBytes(WriteMail(alice, bob, "read me"));
        await _service.Post("/v1/mailboxes/mails/send", new { username = alice, recipients = new[] { bob }, mailData = mail });
        // The id of the first inbox row is used for the mail calls below.
        var mailId = (await _service.Post("/v1/mailboxes/inbox", new { username = bob })).GetProperty("data")[0].GetProperty("id").GetString();

        // The plain mail path gives back the original bytes, and the encrypted path gives the
        // armoured message.
        var decrypted = await _service.Http.PostAsJsonAsync($"/v1/mailboxes/mails/{mailId}", new { username = bob });
        Assert.Equal(mail, await decrypted.Content.ReadAsByteArrayAsync());
        var encrypted = await _service.Http.PostAsJsonAsync($"/v1/mailboxes/mails/{mailId}/encrypted", new { username = bob });
        Assert.StartsWith("-----BEGIN PGP MESSAGE-----", await encrypted.Content.ReadAsStringAsync());

        // After delete, Bob's inbox total is 0.
        await _service.Post($"/v1/mailboxes/mails/{mailId}/delete", new { username = bob });
        Assert.Equal(0, (await _service.Post("/v1/mailboxes/inbox", new { username = bob })).GetProperty("total").GetInt32());
    }

    [Fact]
    public async Task PublicKeyCheck_TellsKnownFromUnknownAddresses()
    {
        var alice = await SignedInAccount("alice");

        // hasKey is true for a registered address and false for one without an account.
        Assert.True((await _service.Post("/v1/public-keys/exists", new { address = alice })).GetProperty("hasKey").GetBoolean());
        Assert.False((await _service.Post("/v1/public-keys/exists", new { address = Unique("nobody") })).GetProperty("hasKey").GetBoolean());
    }

    [Fact]
    public async Task EncryptMail_AsksTheUserAndWritesTheChosenOutput()
    {
        var alice = await SignedInAccount("alice");
        var bob = await SignedInAccount("bob");
        var mailFile = WriteMail(alice, bob, "encrypt me");

        // No username is given; the fixture's dialog handler allows encryption by default, and the
        // result is a transport mail from Alice to an address under smtp.secure-mail.example.
        var transport = await _service.Post("/v1/mails/encrypt", new { inFilename = mailFile, outputType = "TransportMail" });
        Assert.Equal(alice, MimeMessage.Load(transport.GetProperty("transportMessageFilename").GetString()).From.Mailboxes.Single().Address);
        Assert.EndsWith("@smtp.secure-mail.example", transport.GetProperty("recipientAddress").GetString());

        // RawFiles writes the armoured message and a separate signature file.
        var raw = await _service.Post("/v1/mails/encrypt", new { inFilename = mailFile, outputType = "RawFiles" });
        Assert.StartsWith("-----BEGIN PGP MESSAGE-----", File.ReadAllText(raw.GetProperty("encryptedMessageFilename").GetString()!));
        Assert.True(File.Exists(raw.GetProperty("signatureFilename").GetString()));

        // With sendAfterEncryption, the mail reaches Bob's inbox.
        await _service.Post("/v1/mails/encrypt", new { inFilename = mailFile, sendAfterEncryption = true });
        Assert.Equal(1, (await _service.Post("/v1/mailboxes/inbox", new { username = bob })).GetProperty("total").GetInt32());

        // The fixture is shared, so the refusing answer must be undone in the finally block.
        _service.AnswerEncryptionDialog = _ => new { allowEncryption = false };
        try
        {
            // A refused dialog gives the error code CanceledByUserException.
            Assert.Equal("CanceledByUserException", await _service.PostFailing("/v1/mails/encrypt", new { inFilename = mailFile }));

            // The sender signs out while the dialog is open: sending tells of the missing session.
            _service.AnswerEncryptionDialog = _ =>
            {
                // The handler blocks until the logout completes, so the session is gone before the
                // job goes on to send.
                _service.Post("/v1/sessions/logout", new { username = alice }).GetAwaiter().GetResult();
                return new { allowEncryption = true };
            };
            // With the session gone, sending after encryption fails with the error code
            // "Exception".
            Assert.Equal("Exception", await _service.PostFailing("/v1/mails/encrypt", new { inFilename = mailFile, sendAfterEncryption = true }));
        }
        finally
        {
            _service.AnswerEncryptionDialog = _ => new { allowEncryption = true };
        }
    }

    [Fact]
    public async Task DecryptMail_OpensTransportAndRawMailsWithOrWithoutDialog()
    {
        var alice = await SignedInAccount("alice");
        var bob = await SignedInAccount("bob");
        var mailFile = WriteMail(alice, bob, "decrypt me");
        // The same mail is encrypted once as a transport mail and once as raw files.
        var transport = (await _service.Post("/v1/mails/encrypt", new { inFilename = mailFile, outputType = "TransportMail" }))
            .GetProperty("transportMessageFilename").GetString();
        var raw = (await _service.Post("/v1/mails/encrypt", new { inFilename = mailFile, outputType = "RawFiles" }))
            .GetProperty("encryptedMessageFilename").GetString();

        // The dialog path takes the fixture's default allowDecryption answer and reports Alice's
        // signature as valid.
        var withDialog = await _service.Post("/v1/mails/decrypt", new { inFilename = transport });
        Assert.Equal(File.ReadAllBytes(mailFile), File.ReadAllBytes(withDialog.GetProperty("filename").GetString()!));
        Assert.True(withDialog.GetProperty("signatureInfo").GetProperty("signatureIsValid").GetBoolean());
        Assert.Equal(alice, withDialog.GetProperty("signatureInfo").GetProperty("signerUserId").GetString());

        // The path without a dialog opens the raw armoured file to the original bytes.
        var withoutDialog = await _service.Post("/v1/mails/decrypt/without-dialog", new { inFilename = raw });
        Assert.Equal(File.ReadAllBytes(mailFile), File.ReadAllBytes(withoutDialog.GetProperty("filename").GetString()!));
    }

    [Fact]
    public async Task DecryptMail_NeedsTheOneTimeKeyWhenNoAccountHoldsAKey()
    {
        // Encrypted by an account that is not signed in to the service, to an address without account.
        var stranger = await FennedorClientTests.CreateAccount(Unique("stranger"));
        var mail = Encoding.UTF8.GetBytes("Subject: otk\r\n\r\nsecret");
        // One message is for an address without an account, with a one-time key; the other is
        // encrypted only to the stranger, who is not signed in to the service.
        var withOneTimeKey = await Encrypt(stranger, mail, new FennedorRecipient(Unique("nobody"), null), "one-time-key");
        var toStrangerOnly = await Encrypt(stranger, mail, await stranger.GetFennedorRecipientAsync(stranger.Username), null);

        // Without the one-time key, the first message gives OtekRequiredException; no signed-in
        // account holds the second message's key, so it gives NoPrivateKeyFoundException.
        Assert.Equal("OtekRequiredException", await _service.PostFailing("/v1/mails/decrypt/without-dialog", new { inFilename = withOneTimeKey }));
        Assert.Equal("NoPrivateKeyFoundException", await _service.PostFailing("/v1/mails/decrypt/without-dialog", new { inFilename = toStrangerOnly }));

        // Passing oneTimeEncryptionKey in the body opens the first message.
        var result = await _service.Post("/v1/mails/decrypt/without-dialog", new { inFilename = withOneTimeKey, oneTimeEncryptionKey = "one-time-key" });
        Assert.Equal(mail, File.ReadAllBytes(result.GetProperty("filename").GetString()!));
    }

    private static async Task<string> Encrypt(FennedorClient sender, byte[] mail, IFennedorRecipient recipient, string? oneTimeKey)
    {
        // The jobs read from paths, so the encrypted bytes are written to a temp file.
        var fileName = Path.GetTempFileName();
        await File.WriteAllBytesAsync(fileName, await FennedorClientTests.Encrypt(sender, mail, recipient, oneTimeKey));
        return fileName;
    }

    [Fact]
    public async Task LegacySettings_ListTheLegacyAccounts()
    {
        // The legacy settings list exactly one account, including its stored password.
        var settings = await _service.Http.GetFromJsonAsync<JsonElement>("/v1/migration/legacy-settings");

        var account = settings.GetProperty("accounts").EnumerateArray().Single();
        Assert.Equal("old@legacy.example", account.GetProperty("username").GetString());
        Assert.Equal("old-secret", account.GetProperty("password").GetString());
    }
}

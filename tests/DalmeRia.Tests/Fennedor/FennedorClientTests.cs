/*
 * Tests FennedorClient against the shared CloudServer instance, covering accounts, sessions, key
 * lookup, mailboxes, organization calls and update checks. Most tests make their own accounts
 * through CreateAccount, using addresses from Unique so that tests on the one server do not meet
 * each other's data. A mail goes through FennedorEncoder for the sender's account and then
 * SendMail. It comes back through GetMailAsync and FennedorDecoder, with the recipient's client
 * passed where the decoder takes its keys. Encrypt and CreateAccount are internal so that
 * DalmeRiaJobTests can reuse them.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Fennedor.Client;
using Fennedor.Common;
using Org.BouncyCastle.Bcpg;
using Org.BouncyCastle.Bcpg.OpenPgp;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Security;
using ServiceStack;
using Solterix.Pgp;
using Xunit;

namespace DalmeRia.Tests.Fennedor;

/// <summary>
/// FennedorClient against the FENNEDOR stand-in server.
/// </summary>
public class FennedorClientTests
{
    /// <summary>
    /// One server for every test here, and for DalmeRiaJobTests through CreateAccount.
    /// </summary>
    private static readonly CloudServer Cloud = CloudServer.Instance;

    /// <summary>
    /// Registers the address, validates the PIN, creates the account and signs in.
    /// </summary>
    internal static async Task<FennedorClient> CreateAccount(string address, string password = "secret")
    {
        // This client has no address and is used only for the registration steps.
        var registration = new FennedorClient(Cloud.Url);
        // The same PIN goes to validation and to account creation; validation must give back the
        // address it was issued for.
        var pin = (await registration.RegisterAccountAsync(address)).RegistrationPin;
        Assert.Equal(address, (await registration.ValidateRegistrationVerifierAsync(pin)).Address);
        await registration.CreateAccountAsync(address, password, pin);

        // A second client, bound to the address, signs in with the chosen password and is returned
        // already authenticated.
        var client = new FennedorClient(address, Cloud.Url);
        await client.AuthenticateAsync(address, password);
        return client;
    }

    private static string Unique(string name, string domain = "mail.example") => $"{name}-{Guid.NewGuid():N}@{domain}";

    [Fact]
    public async Task Login_FailsWithAWrongPasswordAndEndsWithLogout()
    {
        var address = Unique("login");
        await CreateAccount(address, "right");

        var client = new FennedorClient(address, Cloud.Url);
        // A wrong password surfaces as a WebServiceException carrying status 401, and the client's
        // local flag stays false.
        Assert.Equal(401, (await Assert.ThrowsAsync<WebServiceException>(() => client.AuthenticateAsync(address, "wrong"))).StatusCode);
        Assert.False(client.IsAuthenticated);

        await client.AuthenticateAsync(address, "right");
        Assert.True((await client.GetSessionStatusAsync()).Authenticated);

        // After logout, both the client's flag and the server's session status report not
        // authenticated.
        await client.LogoutAsync();
        Assert.False(client.IsAuthenticated);
        Assert.False((await client.GetSessionStatusAsync()).Authenticated);

        // Signing in as another user on the same client gives that user's account.
        var other = Unique("other");
        await CreateAccount(other);
        // Authenticating again on a client that logged out works, and a later sign-in as another
        // user switches the account the client reports.
        await client.AuthenticateAsync(address, "right");
        Assert.Equal(address, (await client.GetFennedorAccountAsync()).Username);
        await client.AuthenticateAsync(other, "secret");
        Assert.Equal(other, (await client.GetFennedorAccountAsync()).Username);
    }

    [Fact]
    public async Task PublicKeys_AreFoundByAddressAndKeyId()
    {
        var alice = await CreateAccount(Unique("alice"));
        var account = await alice.GetFennedorAccountAsync();

        // The lookup by address returns an armoured string that is parsed into a ring; the lookup
        // by id uses the first id the account lists.
        var byAddress = PgpUtils.LoadPublicKeyFromString(await alice.GetPublicKeyByAddressAsync(alice.Username));
        var byKeyId = await alice.LookupByKeyIdAsync(account.KeyIds[0]);

        // Both routes must lead to the same primary key, and the encryption key must carry the
        // username as its first user id.
        Assert.Equal(byAddress.GetPublicKey().KeyId, byKeyId.GetPublicKey().KeyId);
        Assert.Equal(alice.Username, PgpUtils.GetFirstUserId(PgpUtils.GetEncryptionKey(byAddress)));
        // An address with no account gives a recipient whose PublicKey is null rather than an
        // error.
        Assert.Null((await alice.GetFennedorRecipientAsync(Unique("nobody"))).PublicKey);

        // A subkey's id gives that subkey, not the ring's primary key.
        var subkeyId = (await CreateAccountWithSubkey(Unique("subkey"))).GetPublicKeys().Last().KeyId;
        // GetPublicKeys lists the primary key first, so Last() is the single subkey; KeyIdToString
        // turns the numeric id into the form the lookup takes.
        Assert.Equal(subkeyId, (await alice.GetPublicKey(PgpUtils.KeyIdToString(subkeyId))).KeyId);
    }

    /// <summary>
    /// Registers the address with a key ring of a primary key and one subkey, as other OpenPGP programs make them.
    /// </summary>
    private static async Task<PgpPublicKeyRing> CreateAccountWithSubkey(string address)
    {
        // One generator makes both key pairs, and each GenerateKeyPair call gives a new pair.
        var rsa = new RsaKeyPairGenerator();
        rsa.Init(new KeyGenerationParameters(new SecureRandom(), 1024));
        // The primary key self-certifies the address as its user id, and its secret part is locked
        // with "secret" under AES-256 with a SHA-1 check.
        var ringGenerator = new PgpKeyRingGenerator(PgpSignature.PositiveCertification,
            new PgpKeyPair(PublicKeyAlgorithmTag.RsaGeneral, rsa.GenerateKeyPair(), DateTime.UtcNow), address,
            SymmetricKeyAlgorithmTag.Aes256, "secret".ToCharArray(), true, null, null, new SecureRandom());
        // The subkey is bound to the primary key by a subkey signature in the ring.
        ringGenerator.AddSubKey(new PgpKeyPair(PublicKeyAlgorithmTag.RsaGeneral, rsa.GenerateKeyPair(), DateTime.UtcNow));
        // Only the public ring is kept; the test needs its key ids, not its secret keys.
        var ring = ringGenerator.GeneratePublicKeyRing();

        var registration = new FennedorClient(Cloud.Url);
        var pin = (await registration.RegisterAccountAsync(address)).RegistrationPin;
        // The raw request is sent with this exact ring as the public key, and with no password or
        // secret key.
        await registration.SendAsync(new CreateAccountRequest
        {
            Address = address, RegistrationVerifier = pin, Keys = new Keys { PgpPublicKey = PgpUtils.SavePublicKeyToString(ring) }
        });
        return ring;
    }

    [Fact]
    public async Task Mail_GoesFromOutboxToInboxAndDecryptsWithAValidSignature()
    {
        // The mail is header text, a blank line and a body, with CRLF line ends.
        var alice = await CreateAccount(Unique("alice"));
        var bob = await CreateAccount(Unique("bob"));
        var mail = Encoding.UTF8.GetBytes("Subject: hello\r\n\r\nHello Bob");

        // Bob's recipient entry, with his public key, comes from the server; no one-time key is
        // given.
        var encrypted = await Encrypt(alice, mail, await alice.GetFennedorRecipientAsync(bob.Username), null);
        // The subject is passed to SendMail separately, and that is the subject the outbox shows.
        alice.SendMail(new[] { bob.Username }, "hello", new MemoryStream(encrypted));

        Assert.Equal("hello", (await alice.GetOutboxAsync()).Rows.Single().Subject);
        // A filter that matches nothing gives no rows, while "hell" finds the mail with subject
        // "hello", so part of the text is enough.
        Assert.Empty((await bob.GetInboxAsync(filter: "no such subject")).Rows);
        var item = (await bob.GetInboxAsync(filter: "hell")).Rows.Single();
        Assert.Equal(alice.Username, item.Sender);

        using var decrypted = new MemoryStream();
        // Bob's client is handed to the decoder as its key source, and the signer must verify as
        // Alice.
        var signature = await FennedorDecoder.DecryptStreamAsync(new MemoryStream(await bob.GetMailAsync(item.Id)), decrypted, bob, null);
        Assert.Equal(mail, decrypted.ToArray());
        Assert.True(signature.SignatureValid);
        Assert.Equal(alice.Username, signature.SignerUserId);

        // Once deleted, the mail is gone from the inbox, and fetching it by id fails with the
        // error code KeyNotFoundException.
        await bob.DeleteMailAsync(item.Id);
        Assert.Empty((await bob.GetInboxAsync()).Rows);
        Assert.Equal("KeyNotFoundException", (await Assert.ThrowsAsync<WebServiceException>(() => bob.GetMailAsync(item.Id))).ErrorCode);
    }

    [Fact]
    public async Task OneTimeKey_IsAskedThroughTheEventForARecipientWithoutAccount()
    {
        var alice = await CreateAccount(Unique("alice"));
        var reader = await CreateAccount(Unique("reader"));
        var mail = Encoding.UTF8.GetBytes("Subject: otk\r\n\r\nFor a recipient without account");

        // The recipient has no account and so no public key, and the message gets the one-time key
        // "one-time-key".
        var encrypted = await Encrypt(alice, mail, await alice.GetFennedorRecipientAsync(Unique("nobody")), "one-time-key");

        // The reader holds no key of the message, so only the one-time key opens it.
        reader.OneTimeEncryptionKeyNeeded += (_, e) => e.OneTimeEncryptionKey = "one-time-key";
        using var decrypted = new MemoryStream();
        // No one-time key is passed here, so the key comes from the event handler set above.
        await FennedorDecoder.DecryptStreamAsync(new MemoryStream(encrypted), decrypted, reader, null);
        Assert.Equal(mail, decrypted.ToArray());

        // An explicitly given wrong key makes decryption throw, even with the handler in place.
        await Assert.ThrowsAnyAsync<Exception>(() =>
            FennedorDecoder.DecryptStreamAsync(new MemoryStream(encrypted), new MemoryStream(), reader, "wrong-key"));
    }

    [Fact]
    public async Task GetKeys_EncryptsThePasswordKeyOfAnOrganizationMemberWithTheMasterKey()
    {
        // A fixed address in acme.example, the domain the organization test lists as trusted; the
        // password feeds the derived password key checked below.
        var member = await CreateAccount("member@acme.example", "member-password");

        // Fetching keys for an organization member makes the client store a master-key-encrypted
        // copy of its password key on the server.
        var keys = await member.GetKeysAsync();

        // The server got the re-encrypted key, and the master key holder can recover the password key.
        var stored = await member.GetKeysRawAsync();
        Assert.Equal(keys.PgpSecretKey, stored.PgpSecretKey);
        // The stored copy names the fingerprint of the master ring's encryption key.
        Assert.Equal(PgpUtils.FingerprintToString(PgpUtils.GetEncryptionKey(Cloud.MasterKey.PublicKeyRing).GetFingerprint()), stored.PasswordKey.MasterKeyFingerprint);
        // Opening the stored copy with the master secret ring and MasterPassword must give the
        // password key derived from address and password.
        var passwordKey = await DecryptWith(Cloud.MasterKey.SecretKeyRing, CloudServer.MasterPassword, stored.PasswordKey.EncryptedPasswordKey);
        Assert.Equal(FennedorKeyManagement.GetPasswordKey("member@acme.example", "member-password"), passwordKey);

        // The account now unlocks its secret key with the password key.
        var account = await member.GetFennedorAccountAsync();
        Assert.NotNull(await account.GetPrivateKey(account.KeyIds[0]));
    }

    [Fact]
    public async Task Organization_CallsAnswerForTheMembersOwnOrganization()
    {
        var admin = await CreateAccount("admin@acme.example");
        // The organization id comes from the session status and must be the server's
        // CloudServer.OrgId.
        var orgId = (await admin.GetSessionStatusAsync()).OrganizationId;
        Assert.Equal(CloudServer.OrgId, orgId);

        Assert.Equal("Acme", (await admin.GetOrganizationAsync(orgId)).Name);
        Assert.Contains("new@acme.example", (await admin.GetOrganizationMembersAsync(orgId)).Rows.Select(x => x.Name));
        Assert.Equal("acme.example", (await admin.GetTrustedDomainsOfOrganizationAsync(orgId)).Single().Domain);
        Assert.NotNull((await admin.GetCurrentMasterPublicKeyAsync(orgId)).Fingerprint);
        Assert.NotNull((await admin.GetCurrentMasterKeyAsync(orgId)).PgpSecretKey);

        // The new member's ring is locked with its password, and the server gets a password hash
        // derived from address and password alongside both armoured keys.
        var generator = new PgpKeyGenerator();
        generator.GenerateKeyRingWithRsaKeys("new@acme.example", "new-password");
        await admin.CreateOrganizationAccountAsync("new@acme.example", FennedorKeyManagement.GetPasswordHash("new@acme.example", "new-password"),
            new Keys { PgpPublicKey = PgpUtils.SavePublicKeyToString(generator.PublicKeyRing), PgpSecretKey = PgpUtils.SaveSecretKeyToString(generator.SecretKeyRing) });
        Assert.Contains("new@acme.example", (await admin.GetOrganizationUserKeysAsync(orgId)).Select(x => x.UserId));

        var outsider = await CreateAccount(Unique("outsider"));
        // An account outside the organization is refused with a WebServiceException.
        await Assert.ThrowsAsync<WebServiceException>(() => outsider.GetOrganizationAsync(orgId));
    }

    [Fact]
    public async Task UpdateCheck_OffersANewerVersion()
    {
        var client = new FennedorClient(Cloud.Url);

        // Channel "Stable", product "DALMERIA": 2.0.5 is offered 2.1.0, and 2.1.0 itself is
        // offered nothing.
        var update = await client.UpdateCheckAsync("Stable", "DALMERIA", "2.0.5");
        Assert.True(update.UpdateAvailable);
        Assert.Equal("2.1.0", update.ProdcutVersion);

        Assert.False((await client.UpdateCheckAsync("Stable", "DALMERIA", "2.1.0")).UpdateAvailable);
    }

    /// <summary>
    /// The mail encrypted and signed by the sender's account for the recipient.
    /// </summary>
    internal static async Task<byte[]> Encrypt(FennedorClient sender, byte[] mail, IFennedorRecipient recipient, string? oneTimeKey)
    {
        // The sender's account is fetched from the server to sign and encrypt for the single
        // recipient; a null oneTimeKey adds none.
        using var encrypted = new MemoryStream();
        await FennedorEncoder.EncryptStreamAsync(new MemoryStream(mail), encrypted, await sender.GetFennedorAccountAsync(), new[] { recipient }, oneTimeKey);
        return encrypted.ToArray();
    }

    /// <summary>
    /// Decrypts an armoured message with the given key ring, as its holder would.
    /// </summary>
    private static async Task<string> DecryptWith(PgpSecretKeyRing ring, string password, string message)
    {
        // The holder has only a password and the ring; false makes that password unlock the ring
        // as it is.
        var holder = new FennedorAccount { Password = password };
        holder.SetSecretKey(ring, false);
        using var decrypted = new MemoryStream();
        // The provider has no signer, so the signature is not checked against any known key; only
        // the decrypted text is returned.
        await FennedorDecoder.DecryptStreamAsync(new MemoryStream(Encoding.UTF8.GetBytes(message)), decrypted, new FennedorCryptoTests.KeyRingProvider(holder, null), null);
        return Encoding.UTF8.GetString(decrypted.ToArray());
    }
}

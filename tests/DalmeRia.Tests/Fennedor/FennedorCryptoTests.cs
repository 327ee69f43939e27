/*
 * Tests FennedorEncoder, FennedorDecoder, the key management helpers and the transport mail pieces
 * on local files and streams, with no server. Alice and Bob are generated once, on first use, and
 * shared by every test; Alice is always the sender. Encrypt and Decrypt wrap the stream calls, and
 * KeyRingProvider decides which private and public keys the decoder can reach. The client tests
 * use KeyRingProvider as well. Each test builds a message, inspects its key ids or passphrase
 * flag, and then opens it with different providers and one-time keys.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using MimeKit;
using Org.BouncyCastle.Bcpg;
using Org.BouncyCastle.Bcpg.OpenPgp;
using Xunit;
using DalmeRia.ServiceInterface.MailProcessor;
using Fennedor.Client.Transport;
using Fennedor.Client.Utils;
using Fennedor.Common;
using Solterix.Pgp;

namespace DalmeRia.Tests.Fennedor
{
    public class FennedorCryptoTests
    {
        /// <summary>
        /// CRLF line ends; ASCII is used both to encode and to decode, so the decrypted text
        /// compares exactly.
        /// </summary>
        private const string Mail = "From: alice@example.com\r\nTo: bob@example.com\r\nSubject: Hello\r\n\r\nHi Bob\r\n";

        /// <summary>
        /// Lazy delays RSA generation until a test first needs the account, and keeps one ring for
        /// every later use.
        /// </summary>
        private static readonly Lazy<FennedorAccount> Alice = new Lazy<FennedorAccount>(() => CreateAccount("alice@example.com", "alice-pw"));
        private static readonly Lazy<FennedorAccount> Bob = new Lazy<FennedorAccount>(() => CreateAccount("bob@example.com", "bob-pw"));

        [Fact]
        public async Task Message_OpensForRecipientAndSender_WithValidSignature()
        {
            var message = await Encrypt(new FennedorRecipient("bob@example.com", PublicRing(Bob.Value)));
            Assert.StartsWith("-----BEGIN PGP MESSAGE-----", Encoding.ASCII.GetString(message));

            var info = FennedorDecoder.GetMessageEncryptionInfo(new MemoryStream(message));
            // The message is encrypted to the sender's key as well as Bob's; the order of ids is
            // not fixed, so both sides are sorted.
            Assert.Equal(new[] { KeyId(Alice.Value), KeyId(Bob.Value) }.OrderBy(id => id), info.EncryptionKeyIds.OrderBy(id => id));
            Assert.False(info.HasPassphrase);

            // Both Bob and Alice can open the message; Alice is the signer known to the provider,
            // so the signature verifies both times.
            foreach (var reader in new[] { Bob.Value, Alice.Value })
            {
                var (text, signature) = await Decrypt(message, new KeyRingProvider(reader, Alice.Value), null);
                Assert.Equal(Mail, text);
                Assert.True(signature.SignatureValid);
                Assert.Equal("alice@example.com", signature.SignerUserId);
                Assert.Equal(KeyId(Alice.Value), signature.SignerKeyId);
            }

            // With no reader, there is no private key, and a guessed one-time key fails with
            // PgpException.
            await Assert.ThrowsAsync<PgpException>(() => Decrypt(message, new KeyRingProvider(null, Alice.Value), "guess"));
        }

        [Fact]
        public async Task Message_ForRecipientWithoutKey_OpensOnlyWithOneTimeKey()
        {
            // Carol has no public ring, so the one-time key is the only way in besides Alice's own
            // key.
            var message = await Encrypt(new FennedorRecipient("carol@example.com", null), "one-time key");

            var info = FennedorDecoder.GetMessageEncryptionInfo(new MemoryStream(message));
            // Only Alice's key id is listed, plus a passphrase.
            Assert.Equal(new[] { KeyId(Alice.Value) }, info.EncryptionKeyIds);
            Assert.True(info.HasPassphrase);

            var (text, signature) = await Decrypt(message, new KeyRingProvider(null, Alice.Value), "one-time key");
            Assert.Equal(Mail, text);
            Assert.True(signature.SignatureValid);

            // The provider's one-time key is asked for when none is given; an unknown signer leaves the signature not valid.
            (text, signature) = await Decrypt(message, new KeyRingProvider(null, null) { OneTimeEncryptionKey = "one-time key" }, null);
            Assert.Equal(Mail, text);
            Assert.False(signature.SignatureValid);
            Assert.Equal(KeyId(Alice.Value), signature.SignerKeyId);

            // Both a wrong key and no key at all fail with PgpException when the reader has no
            // private key.
            await Assert.ThrowsAsync<PgpException>(() => Decrypt(message, new KeyRingProvider(null, Alice.Value), "wrong key"));
            await Assert.ThrowsAsync<PgpException>(() => Decrypt(message, new KeyRingProvider(null, Alice.Value), null));
        }

        [Fact]
        public async Task Account_WithPasswordKey_UnlocksOnlyWithPasswordKey()
        {
            var passwordKey = FennedorKeyManagement.GetPasswordKey("Bob@Example.com", "bob-pw");
            Assert.Equal(passwordKey, FennedorKeyManagement.GetPasswordKey("bob@example.com", "bob-pw"));
            Assert.NotEqual(passwordKey, FennedorKeyManagement.GetPasswordHash("bob@example.com", "bob-pw"));

            // Saving and reloading gives a separate ring, so the shared Bob account is not
            // changed.
            var ring = PgpUtils.LoadSecretKeyFromString(PgpUtils.SaveSecretKeyToString(Bob.Value.GetSecretKey()));
            // The passphrase changes from "bob-pw" to the derived password key.
            ring = PgpKeyUtils.CopySecretKeyRingWithNewPassword(ring, "bob-pw", passwordKey, SymmetricKeyAlgorithmTag.Aes256);
            // Another save and load tests the ring in its stored form.
            ring = PgpUtils.LoadSecretKeyFromString(PgpUtils.SaveSecretKeyToString(ring));

            var account = new FennedorAccount { Username = "bob@example.com", Password = "bob-pw" };
            // With true, the account unlocks the ring with the password key derived from Username
            // and Password.
            account.SetSecretKey(ring, true);
            Assert.NotNull(await account.GetPrivateKey(KeyId(Bob.Value)));
            // An id the ring does not hold gives null rather than an error.
            Assert.Null(await account.GetPrivateKey("0000000000000000"));

            // With false, the plain password is tried, which no longer matches the ring.
            account.SetSecretKey(ring, false);
            await Assert.ThrowsAsync<PgpException>(() => account.GetPrivateKey(KeyId(Bob.Value)));
            // The old passphrase can no longer re-key the ring.
            Assert.Throws<PgpException>(() => PgpKeyUtils.CopySecretKeyRingWithNewPassword(ring, "bob-pw", "new", SymmetricKeyAlgorithmTag.Aes256));
        }

        [Fact]
        public async Task DecryptionContext_TellsTransportMailFromRawMessage()
        {
            var mailFile = WriteTemp(Encoding.ASCII.GetBytes(Mail));
            var messageFile = Path.GetTempFileName();
            await FennedorEncoder.EncryptFileAsync(mailFile, messageFile, Alice.Value, new[] { new FennedorRecipient("bob@example.com", PublicRing(Bob.Value)) }, null);

            // The envelope holds the sender and recipient addresses and is signed with the message
            // by Alice.
            var envelope = new FennedorEnvelope { From = MailboxAddress.Parse("alice@example.com") };
            envelope.To.Add(MailboxAddress.Parse("bob@example.com"));
            var envelopeFile = Path.GetTempFileName();
            envelope.SaveToFile(envelopeFile);
            var signatureFile = Path.GetTempFileName();
            new TransportSignatureGenerator(Alice.Value).CreateSignature(messageFile, envelopeFile, signatureFile);

            var transportFile = Path.GetTempFileName();
            // The transport message is built from sender, Alice's key id, subject and the three
            // files.
            using (var transportMessage = TransportMessageBuilder.Build("alice@example.com", KeyId(Alice.Value), "Hello", messageFile, envelopeFile, signatureFile))
            {
                transportMessage.WriteTo(transportFile);
                // Each part's content stream is closed before the files are read again below.
                foreach (var part in transportMessage.BodyParts.OfType<MimePart>())
                {
                    part.Content.Stream.Dispose();
                }
            }

            // The MIME transport file is recognized as Mime and its PGP message is extracted byte
            // for byte to SecureMailFile.
            var transportContext = new DecryptionContext(transportFile);
            Assert.Equal(FileFormat.Mime, transportContext.InputFileFormat);
            Assert.Equal(File.ReadAllBytes(messageFile), File.ReadAllBytes(transportContext.SecureMailFile));
            var metaData = MessageMetaData.Parse(MimeMessage.Load(transportFile));
            Assert.Equal("alice@example.com", metaData.SenderAddress);
            // The metadata lists the lowercased key id given to the builder as the recipient.
            Assert.Equal(new[] { KeyId(Alice.Value).ToLower() }, metaData.RecipientAddresses);

            var outFile = Path.GetTempFileName();
            var signature = await FennedorDecoder.DecryptFileAsync(transportContext.SecureMailFile, outFile, new KeyRingProvider(Bob.Value, Alice.Value), null);
            Assert.Equal(Mail, File.ReadAllText(outFile));
            Assert.True(signature.SignatureValid);

            // A bare armoured message is recognized as Rpm and used in place, with no copy.
            var rawContext = new DecryptionContext(messageFile);
            Assert.Equal(FileFormat.Rpm, rawContext.InputFileFormat);
            Assert.Equal(messageFile, rawContext.SecureMailFile);

            // A plain mail is neither form and gives FormatException.
            Assert.Throws<FormatException>(() => new DecryptionContext(mailFile));
        }

        /// <summary>
        /// False makes the account unlock its ring with Password directly.
        /// </summary>
        private static FennedorAccount CreateAccount(string username, string password)
        {
            var generator = new PgpKeyGenerator();
            generator.GenerateKeyRingWithRsaKeys(username, password);
            var account = new FennedorAccount { Username = username, Password = password };
            account.SetSecretKey(generator.SecretKeyRing, false);
            return account;
        }

        private static PgpPublicKeyRing PublicRing(FennedorAccount account)
        {
            // The ring holds only the primary public key, rebuilt from its encoding.
            return new PgpPublicKeyRing(account.GetSecretKey().GetPublicKey().GetEncoded());
        }

        private static string KeyId(FennedorAccount account)
        {
            // The string form of the primary key id, as used in assertions and by KeyRingProvider.
            return PgpUtils.KeyIdToString(account.GetSecretKey().GetPublicKey().KeyId);
        }

        private static string WriteTemp(byte[] content)
        {
            var fileName = Path.GetTempFileName();
            File.WriteAllBytes(fileName, content);
            return fileName;
        }

        private static async Task<byte[]> Encrypt(IFennedorRecipient recipient, string oneTimeEncryptionKey = null)
        {
            using (var outStream = new MemoryStream())
            {
                await FennedorEncoder.EncryptStreamAsync(new MemoryStream(Encoding.ASCII.GetBytes(Mail)), outStream, Alice.Value, new[] { recipient }, oneTimeEncryptionKey);
                return outStream.ToArray();
            }
        }

        /// <summary>
        /// Returns the ASCII text of the output together with the signature result.
        /// </summary>
        private static async Task<(string, FennedorSignatureVerificationResult)> Decrypt(byte[] message, IFennedorKeyProvider keyProvider, string oneTimeEncryptionKey)
        {
            using (var outStream = new MemoryStream())
            {
                var signature = await FennedorDecoder.DecryptStreamAsync(new MemoryStream(message), outStream, keyProvider, oneTimeEncryptionKey);
                return (Encoding.ASCII.GetString(outStream.ToArray()), signature);
            }
        }

        /// <summary>
        /// Private keys of one account, public keys of one signer.
        /// </summary>
        internal sealed class KeyRingProvider : IFennedorKeyProvider
        {
            /// <summary>
            /// Private keys come only from _reader, and a null reader gives none; _signer supplies
            /// the one public key for signature checks.
            /// </summary>
            private readonly FennedorAccount _reader;
            private readonly FennedorAccount _signer;

            /// <summary>
            /// Given to the decoder through GetOneTimeEncryptionKey, and null unless a test sets
            /// it.
            /// </summary>
            public string OneTimeEncryptionKey { get; set; }

            public KeyRingProvider(FennedorAccount reader, FennedorAccount signer)
            {
                _reader = reader;
                _signer = signer;
            }

            public Task<PgpPrivateKey> GetPrivateKey(string keyId)
            {
                return _reader != null ? _reader.GetPrivateKey(keyId) : Task.FromResult<PgpPrivateKey>(null);
            }

            public Task<PgpPublicKey> GetPublicKey(string keyId)
            {
                var publicKey = _signer?.GetSecretKey().GetPublicKey();
                // The key is returned only when its id string equals the asked id, and null is
                // returned for any other id or when there is no signer.
                return Task.FromResult(publicKey != null && PgpUtils.KeyIdToString(publicKey.KeyId) == keyId ? publicKey : null);
            }

            public string GetOneTimeEncryptionKey()
            {
                return OneTimeEncryptionKey;
            }
        }
    }
}

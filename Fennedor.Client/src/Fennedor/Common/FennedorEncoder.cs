/*
 * Writes the armoured, encrypted and signed message that FennedorDecoder reads. The packets nest
 * as armour, encrypted data and ZIP compression, and inside sit a one-pass signature, the literal
 * data and the closing signature. EncryptStreamAsync checks the recipients, gathers the keys and
 * unlocks the signing key before opening any output layer, so a rejection leaves the output stream
 * untouched.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Org.BouncyCastle.Bcpg;
using Org.BouncyCastle.Bcpg.OpenPgp;
using Org.BouncyCastle.Security;
using Solterix.Pgp;

namespace Fennedor.Common
{
    /// <summary>
    /// Writes FENNEDOR messages: ASCII-armoured OpenPGP messages (AES-256 with integrity protection),
    /// encrypted to every recipient that has a key, to the sender and, when given, to the one-time
    /// encryption key as passphrase; signed by the sender.
    /// </summary>
    public static class FennedorEncoder
    {
        private const int BufferSize = 1 << 16;

        public static async Task EncryptFileAsync(string inFileName, string outFileName, FennedorAccount sender,
            IEnumerable<IFennedorRecipient> recipients, string oneTimeEncryptionKey)
        {
            using (var inStream = File.OpenRead(inFileName))
            using (var outStream = File.Create(outFileName))
            {
                await EncryptStreamAsync(inStream, outStream, sender, recipients, oneTimeEncryptionKey);
            }
        }

        /// <summary>
        /// Leaves both streams open. Throws when a recipient has no key and no one-time encryption key
        /// is given.
        /// </summary>
        public static async Task EncryptStreamAsync(Stream inStream, Stream outStream, FennedorAccount sender,
            IEnumerable<IFennedorRecipient> recipients, string oneTimeEncryptionKey)
        {
            var recipientList = recipients.ToList();
            var hasOneTimeEncryptionKey = !string.IsNullOrEmpty(oneTimeEncryptionKey);
            // Example: two recipients, one without key, and a null one-time key are rejected; with
            // a one-time key, the keyless recipient can open the message only by passphrase.
            if (!hasOneTimeEncryptionKey && recipientList.Any(recipient => recipient.PublicKey == null))
            {
                throw new InvalidOperationException("Recipients without key need a one-time encryption key");
            }

            // The sender is always an encryption target, so the sender can read the sent message.
            var encryptionKeys = new List<PgpPublicKey> { sender.GetEncryptionKey() };
            foreach (var recipient in recipientList.Where(recipient => recipient.PublicKey != null))
            {
                encryptionKeys.Add(PgpUtils.GetEncryptionKey(recipient.PublicKey));
            }

            // A null entry means a key ring without a usable encryption key; this is checked
            // before the signing key is unlocked.
            if (encryptionKeys.Any(key => key == null))
            {
                throw new PgpException("A key ring without encryption key was given");
            }

            var signingKey = sender.GetSecretKey().GetSecretKey();
            var signatureGenerator = new PgpSignatureGenerator(signingKey.PublicKey.Algorithm, HashAlgorithmTag.Sha256);
            // A wrong sender password fails here, before any output is written.
            signatureGenerator.InitSign(PgpSignature.BinaryDocument, sender.ExtractPrivateKey(signingKey));

            var random = new SecureRandom();
            var encryptedDataGenerator = new PgpEncryptedDataGenerator(SymmetricKeyAlgorithmTag.Aes256, true, random);
            // Duplicates are dropped by key id, for example when the sender is also a recipient,
            // so each key gets one session packet.
            foreach (var encryptionKey in encryptionKeys.GroupBy(key => key.KeyId).Select(group => group.First()))
            {
                encryptedDataGenerator.AddMethod(encryptionKey);
            }

            if (hasOneTimeEncryptionKey)
            {
                // Adds a passphrase session beside the public-key ones; this is what
                // FennedorDecoder falls back to.
                encryptedDataGenerator.AddMethodUtf8(oneTimeEncryptionKey.ToCharArray(), HashAlgorithmTag.Sha256);
            }

            using (var armoredStream = new ArmoredOutputStream(outStream, false))
            {
                // Disposal runs literal, then compression, then encryption, then armour, so the
                // closing signature written below lands inside the compressed packet.
                using (var encryptedStream = encryptedDataGenerator.Open(armoredStream, new byte[BufferSize]))
                using (var compressedStream = new PgpCompressedDataGenerator(CompressionAlgorithmTag.Zip).Open(encryptedStream, new byte[BufferSize]))
                {
                    signatureGenerator.GenerateOnePassVersion(false).Encode(compressedStream);

                    // The literal packet gets an empty file name and the current UTC time.
                    using (var literalStream = new PgpLiteralDataGenerator().Open(compressedStream, PgpLiteralData.Binary, "", DateTime.UtcNow, new byte[BufferSize]))
                    {
                        var buffer = new byte[BufferSize];
                        int count;
                        while ((count = await inStream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                        {
                            literalStream.Write(buffer, 0, count);
                            // The signature covers the plaintext as read, the same bytes the
                            // decoder feeds its one-pass check.
                            signatureGenerator.Update(buffer, 0, count);
                        }
                    }

                    // Written after the literal stream is closed, so it follows the literal
                    // packet, where the decoder expects it.
                    signatureGenerator.Generate().Encode(compressedStream);
                }
            }

            await outStream.FlushAsync();
        }
    }
}

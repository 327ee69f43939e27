/*
 * Reads a FENNEDOR OpenPGP message in three stages. ReadEncryptedDataList skips marker packets to
 * reach the encrypted-data list. OpenEncryptedData opens the first session that the key provider
 * or the one-time key unlocks. DecryptStreamAsync then unwraps optional compression and a one-pass
 * signature, streams the literal data out, and checks the signature and then the integrity.
 * GetMessageEncryptionInfo stops after the list and needs no key.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Org.BouncyCastle.Bcpg.OpenPgp;
using Solterix.Pgp;

namespace Fennedor.Common
{
    /// <summary>
    /// Reads FENNEDOR messages, ASCII-armoured or binary OpenPGP.
    /// </summary>
    public static class FennedorDecoder
    {
        /// <summary>
        /// 64 KiB copy buffer for the literal data.
        /// </summary>
        private const int BufferSize = 1 << 16;

        /// <summary>
        /// Reads only the head of the message.
        /// </summary>
        public static FennedorMessageEncryptionInfo GetMessageEncryptionInfo(Stream inStream)
        {
            var encryptionInfo = new FennedorMessageEncryptionInfo();
            // Only the session packets are enumerated and none is opened, so this works without
            // any key.
            foreach (var encryptedData in ReadEncryptedDataList(inStream).GetEncryptedDataObjects())
            {
                if (encryptedData is PgpPublicKeyEncryptedData publicKeyEncryptedData)
                {
                    // Formatted by PgpUtils.KeyIdToString, like FennedorAccount.KeyIds, so the ids
                    // compare as plain strings.
                    encryptionInfo.EncryptionKeyIds.Add(PgpUtils.KeyIdToString(publicKeyEncryptedData.KeyId));
                }
                else if (encryptedData is PgpPbeEncryptedData)
                {
                    encryptionInfo.HasPassphrase = true;
                }
            }

            return encryptionInfo;
        }

        /// <summary>
        /// Deletes the output file when decryption fails.
        /// </summary>
        public static async Task<FennedorSignatureVerificationResult> DecryptFileAsync(string inFileName, string outFileName,
            IFennedorKeyProvider keyProvider, string oneTimeEncryptionKey)
        {
            try
            {
                using (var inStream = File.OpenRead(inFileName))
                using (var outStream = File.Create(outFileName))
                {
                    return await DecryptStreamAsync(inStream, outStream, keyProvider, oneTimeEncryptionKey);
                }
            }
            catch
            {
                // The using block has already closed the file here, so it can be deleted; the
                // original exception is then rethrown unchanged.
                File.Delete(outFileName);
                throw;
            }
        }

        /// <summary>
        /// Opens the message with the first private key the provider has for it, else with the one-time
        /// encryption key (the given one, else the provider's), and writes the content to the output.
        /// Returns the signature check, or null when the message is unsigned. Throws a
        /// <see cref="PgpException"/> when nothing opens the message or its integrity check fails.
        /// </summary>
        public static async Task<FennedorSignatureVerificationResult> DecryptStreamAsync(Stream inStream, Stream outStream,
            IFennedorKeyProvider keyProvider, string oneTimeEncryptionKey)
        {
            var encryptedDataList = ReadEncryptedDataList(inStream);
            var (encryptedData, clearStream) = await OpenEncryptedData(encryptedDataList, keyProvider, oneTimeEncryptionKey);
            // Checked before anything is written, so a message without integrity protection leaves
            // the output empty.
            if (!encryptedData.IsIntegrityProtected())
            {
                throw new PgpException("The message is not integrity protected");
            }

            var objectFactory = new PgpObjectFactory(clearStream);
            var pgpObject = objectFactory.NextPgpObject();
            // Only one level of compression is unwrapped; uncompressed content is accepted too.
            if (pgpObject is PgpCompressedData compressedData)
            {
                objectFactory = new PgpObjectFactory(compressedData.GetDataStream());
                pgpObject = objectFactory.NextPgpObject();
            }

            PgpOnePassSignature onePassSignature = null;
            PgpPublicKey signerKey = null;
            if (pgpObject is PgpOnePassSignatureList onePassSignatureList)
            {
                // Only the first one-pass signature is checked.
                onePassSignature = onePassSignatureList[0];
                // An unknown signer does not stop decryption; the result then has SignatureValid
                // false, the key id and no user id.
                signerKey = await TryGetPublicKey(keyProvider, PgpUtils.KeyIdToString(onePassSignature.KeyId));
                if (signerKey != null)
                {
                    onePassSignature.InitVerify(signerKey);
                }

                pgpObject = objectFactory.NextPgpObject();
            }

            if (pgpObject is not PgpLiteralData literalData)
            {
                throw new PgpException("The message holds no literal data");
            }

            var literalStream = literalData.GetInputStream();
            var buffer = new byte[BufferSize];
            int count;
            while ((count = literalStream.Read(buffer, 0, buffer.Length)) > 0)
            {
                await outStream.WriteAsync(buffer, 0, count);
                // The check is fed exactly the bytes written to the output.
                if (signerKey != null)
                {
                    onePassSignature.Update(buffer, 0, count);
                }
            }

            FennedorSignatureVerificationResult result = null;
            if (onePassSignature != null)
            {
                // A missing trailing signature packet makes SignatureValid false rather than
                // throwing.
                var signatureList = objectFactory.NextPgpObject() as PgpSignatureList;
                result = new FennedorSignatureVerificationResult
                {
                    SignatureValid = signerKey != null && signatureList != null && onePassSignature.Verify(signatureList[0]),
                    SignerUserId = signerKey != null ? PgpUtils.GetFirstUserId(signerKey) : null,
                    SignerKeyId = PgpUtils.KeyIdToString(onePassSignature.KeyId)
                };
            }

            // Runs after all literal data was read and written, so on failure the output already
            // holds content; DecryptFileAsync deletes its file, and a caller of this method gets
            // the exception after the writes.
            if (!encryptedData.Verify())
            {
                throw new PgpException("The integrity check of the message failed");
            }

            await outStream.FlushAsync();
            return result;
        }

        private static PgpEncryptedDataList ReadEncryptedDataList(Stream inStream)
        {
            // The decoder stream strips ASCII armour when present, so armoured and binary input
            // take the same path.
            var objectFactory = new PgpObjectFactory(PgpUtilities.GetDecoderStream(inStream));
            PgpObject pgpObject;
            while ((pgpObject = objectFactory.NextPgpObject()) != null)
            {
                if (pgpObject is PgpEncryptedDataList encryptedDataList)
                {
                    return encryptedDataList;
                }

                // Marker packets are skipped; any other packet ends the search with the exception
                // below.
                if (pgpObject is not PgpMarker)
                {
                    break;
                }
            }

            throw new PgpException("The input is not an encrypted OpenPGP message");
        }

        private static async Task<(PgpEncryptedData, Stream)> OpenEncryptedData(PgpEncryptedDataList encryptedDataList,
            IFennedorKeyProvider keyProvider, string oneTimeEncryptionKey)
        {
            // Turned into a list because it is enumerated twice, once for public-key sessions and
            // once for passphrase sessions.
            var encryptedDataObjects = encryptedDataList.GetEncryptedDataObjects().ToList();
            // Public-key sessions are tried before the passphrase, in packet order; the first key
            // the provider returns wins.
            foreach (var publicKeyEncryptedData in encryptedDataObjects.OfType<PgpPublicKeyEncryptedData>())
            {
                var privateKey = await TryGetPrivateKey(keyProvider, PgpUtils.KeyIdToString(publicKeyEncryptedData.KeyId));
                if (privateKey != null)
                {
                    return (publicKeyEncryptedData, publicKeyEncryptedData.GetDataStream(privateKey));
                }
            }

            var pbeEncryptedData = encryptedDataObjects.OfType<PgpPbeEncryptedData>().FirstOrDefault();
            if (pbeEncryptedData != null)
            {
                // A null or empty given key falls back to the provider's key; only the first
                // passphrase session is tried.
                var passphrase = string.IsNullOrEmpty(oneTimeEncryptionKey) ? keyProvider?.GetOneTimeEncryptionKey() : oneTimeEncryptionKey;
                if (!string.IsNullOrEmpty(passphrase))
                {
                    try
                    {
                        return (pbeEncryptedData, pbeEncryptedData.GetDataStreamUtf8(passphrase.ToCharArray()));
                    }
                    catch (PgpException e)
                    {
                        // A PgpException from the passphrase attempt is rethrown with this clearer
                        // message and the original as inner exception.
                        throw new PgpException("The one-time encryption key does not open the message", e);
                    }
                }
            }

            // Also reached when sessions exist but no key matches and no passphrase is available.
            throw new PgpException("No private key and no one-time encryption key opens the message");
        }

        private static async Task<PgpPrivateKey> TryGetPrivateKey(IFennedorKeyProvider keyProvider, string keyId)
        {
            try
            {
                // Any provider failure counts as no key, so one failed lookup moves on to the next
                // session.
                return keyProvider == null ? null : await keyProvider.GetPrivateKey(keyId);
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static async Task<PgpPublicKey> TryGetPublicKey(IFennedorKeyProvider keyProvider, string keyId)
        {
            try
            {
                // As with private keys, a failed lookup only leaves the signature unchecked.
                return keyProvider == null ? null : await keyProvider.GetPublicKey(keyId);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}

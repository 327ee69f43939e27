/*
 * Encrypts UTF-8 text to one OpenPGP public key with AES-256 and an integrity packet, unsigned,
 * and returns it as ASCII armour. The streams nest as armour, then encryption, then literal data,
 * and the using blocks close them innermost first so that each writes its trailer before the outer
 * one is finished.
 */
using System;
using System.IO;
using System.Text;
using Org.BouncyCastle.Bcpg;
using Org.BouncyCastle.Bcpg.OpenPgp;
using Org.BouncyCastle.Security;

namespace Fennedor.Common
{
    public static class FennedorEncryptionHelper
    {
        /// <summary>
        /// Encrypts the text (UTF-8) to the key as an ASCII-armoured OpenPGP message, unsigned.
        /// </summary>
        public static string EncryptString(string text, PgpPublicKey publicKey)
        {
            var data = Encoding.UTF8.GetBytes(text);
            using (var memoryStream = new MemoryStream())
            {
                using (var armoredStream = new ArmoredOutputStream(memoryStream, false))
                {
                    var encryptedDataGenerator = new PgpEncryptedDataGenerator(SymmetricKeyAlgorithmTag.Aes256, true, new SecureRandom());
                    encryptedDataGenerator.AddMethod(publicKey);
                    // Passing a 4096-byte buffer makes the generator write partial-length packets,
                    // so the encrypted length need not be known up front.
                    using (var encryptedStream = encryptedDataGenerator.Open(armoredStream, new byte[1 << 12]))
                    using (var literalStream = new PgpLiteralDataGenerator().Open(encryptedStream, PgpLiteralData.Utf8, PgpLiteralData.Console, data.Length, DateTime.UtcNow))
                    {
                        literalStream.Write(data, 0, data.Length);
                    }
                }

                return Encoding.ASCII.GetString(memoryStream.ToArray());
            }
        }
    }
}

using System.IO;
using Org.BouncyCastle.Bcpg;
using Org.BouncyCastle.Bcpg.OpenPgp;
using Fennedor.Common;

namespace Fennedor.Client.Utils
{
    /// <summary>
    /// Signs the files of a transport mail with the sender's key.
    /// </summary>
    public class TransportSignatureGenerator
    {
        private readonly FennedorAccount _account;

        public TransportSignatureGenerator(FennedorAccount account)
        {
            _account = account;
        }

        /// <summary>
        /// Writes an ASCII-armoured signature block with two detached binary signatures: the first over
        /// the message file, the second over the envelope file.
        /// </summary>
        public void CreateSignature(string messageFileName, string envelopeFileName, string signatureFileName)
        {
            var secretKey = _account.GetSecretKey().GetSecretKey();
            var privateKey = _account.ExtractPrivateKey(secretKey);

            using (var outStream = File.Create(signatureFileName))
            using (var armoredStream = new ArmoredOutputStream(outStream, false))
            {
                foreach (var fileName in new[] { messageFileName, envelopeFileName })
                {
                    var signatureGenerator = new PgpSignatureGenerator(secretKey.PublicKey.Algorithm, HashAlgorithmTag.Sha256);
                    signatureGenerator.InitSign(PgpSignature.BinaryDocument, privateKey);
                    signatureGenerator.Update(File.ReadAllBytes(fileName));
                    signatureGenerator.Generate().Encode(armoredStream);
                }
            }
        }
    }
}

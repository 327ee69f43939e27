namespace Fennedor.Common
{
    /// <summary>
    /// The check of the signature of a decrypted message.
    /// </summary>
    public class FennedorSignatureVerificationResult
    {
        /// <summary>
        /// False as well when the signer's public key is unknown.
        /// </summary>
        public bool SignatureValid { get; set; }

        /// <summary>
        /// The first user id of the signer's key; null when the key is unknown.
        /// </summary>
        public string SignerUserId { get; set; }

        public string SignerKeyId { get; set; }
    }
}

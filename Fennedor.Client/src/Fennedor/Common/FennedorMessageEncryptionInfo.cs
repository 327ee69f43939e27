using System.Collections.Generic;

namespace Fennedor.Common
{
    /// <summary>
    /// To whom a FENNEDOR message is encrypted.
    /// </summary>
    public class FennedorMessageEncryptionInfo
    {
        /// <summary>
        /// The key ids the message is encrypted to, as 16 upper-case hex digits.
        /// </summary>
        public List<string> EncryptionKeyIds { get; set; } = new List<string>();

        /// <summary>
        /// Whether a one-time encryption key (passphrase) opens the message.
        /// </summary>
        public bool HasPassphrase { get; set; }
    }
}

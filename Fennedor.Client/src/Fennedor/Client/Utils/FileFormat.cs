namespace Fennedor.Client.Utils
{
    /// <summary>
    /// The form in which a FENNEDOR message arrives.
    /// </summary>
    public enum FileFormat
    {
        /// <summary>
        /// A transport mail that carries the message, the envelope and the signature.
        /// </summary>
        Mime,

        /// <summary>
        /// The raw encrypted message (OpenPGP).
        /// </summary>
        Rpm
    }
}

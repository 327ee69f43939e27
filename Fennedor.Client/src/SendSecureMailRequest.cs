using ServiceStack;

namespace Fennedor.Client
{
    /// <summary>
    /// Only the metadata string is in this request.
    /// </summary>
    [Route("/mailbox/send-mail", "POST")]
    public class SendSecureMailRequest : IReturnVoid
    {
        /// <summary>
        /// JSON-encoded meta data associated with the message 
        /// (subject, recipients, etc.).
        /// The format is according to the <see cref="SecureMailMetaData"/> class. 
        /// </summary>
        public virtual string MetaData { get; set; }
    }
}

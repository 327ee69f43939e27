using ServiceStack;

namespace Fennedor.Client;

/// <summary>
/// Lets a caller send mail using the token in the path instead of a session.
/// </summary>
[Route("/pubmail/{Token}", "POST")]
public class SendSecureMailWithAccessToken : IReturnVoid
{
    public virtual string Token { get; set; }

    /// <summary>
    /// JSON-encoded meta data associated with the message 
    /// (subject, recipients, etc.).
    /// The format is according to the <see cref="SecureMailMetaData"/> class. 
    /// </summary>
    public virtual string MetaData { get; set; }
}

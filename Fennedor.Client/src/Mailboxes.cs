/*
 * Mailbox contracts. They page through the inbox, read its size as a long, fetch a mail's raw
 * bytes by id or through a public access token, and delete a mail by id.
 */
using ServiceStack;

namespace Fennedor.Client
{
    [Route("/mailbox/inbox", "GET")]
    public class GetInboxRequest : PagingRequest, IReturn<PagingResponse<MailboxItem>>
    {
    }

    [Route("/mailbox/size", "GET")]
    public class GetMailboxSizeRequest : IReturn<GetMailboxSizeResponse>
    {
    }

    public class GetMailboxSizeResponse
    {
        public virtual long Size { get; set; }
    }

    /// <summary>
    /// The result is byte[], so the typed client returns the raw response body instead of
    /// deserializing it.
    /// </summary>
    [Route("/mailbox/mails/{Id}", "GET")]
    public class GetMailRequest : IReturn<byte[]>
    {
        public virtual string Id { get; set; }
    }

    [Route("/pubmail/{Token}", "GET")]
    public class GetMailByAccessToken : IReturn<byte[]>
    {
        public virtual string Token { get; set; }
    }

    [Route("/mailbox/mails/{Id}", "DELETE")]
    public class DeleteMailRequest : IReturnVoid
    {
        public virtual string Id { get; set; }
    }
}

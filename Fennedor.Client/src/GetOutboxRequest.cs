/*
 * Paged outbox listing that sends only the fields inherited from PagingRequest.
 */
using ServiceStack;

namespace Fennedor.Client;

[Route("/mailbox/outbox", "GET")]
public class GetOutboxRequest : PagingRequest, IReturn<PagingResponse<MailboxItem>>
{
}

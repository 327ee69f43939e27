/*
 * Paged list request for a user's outbox; filter, sort and paging fields come from
 * PagedListRequest of MailboxItem.
 */
using System.Linq;
using DalmeRia.ServiceModel.Pagination;
using ServiceStack;

namespace DalmeRia.ServiceModel
{
    [Route("/v1/mailboxes/outbox", Verbs="POST", Notes = "\r\nGet the items from the outbox of the given username.\r\n")]
    [Tag("mailboxes")]
    public class GetOutbox : PagedListRequest<MailboxItem>, IPost
    {
        public string Username { get; set; }

    }

}

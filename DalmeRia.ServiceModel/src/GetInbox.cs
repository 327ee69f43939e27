/*
 * Paged list request for a user's inbox; filter, sort and paging fields come from PagedListRequest
 * of MailboxItem.
 */
using System.Linq;
using DalmeRia.ServiceModel.Pagination;
using ServiceStack;

namespace DalmeRia.ServiceModel
{
    [Route("/v1/mailboxes/inbox", Verbs="POST", Notes = "\r\nGet the items from the inbox of the given username.\r\n")]
    [Tag("mailboxes")]
    public class GetInbox : PagedListRequest<MailboxItem>, IPost
    {
        public string Username { get; set; }

    }

}

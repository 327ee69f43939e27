/*
 * Request DTO to delete one mail of a user, where MailId fills the {MailId} route segment.
 */
using ServiceStack;

namespace DalmeRia.ServiceModel
{

    [Route("/v1/mailboxes/mails/{MailId}/delete", Verbs="POST", Notes = "\r\nDelete the mail with the given mail id for the given username.\r\n")]
    [Tag("mailboxes")]
    public class DeleteMail : IReturnVoid, IPost
    {
        public string Username { get; set; }
        public string MailId { get; set; }
    }

}

/*
 * Request DTO that fetches the raw encrypted bytes of one stored mail, addressed by MailId and
 * Username.
 */
using ServiceStack;

namespace DalmeRia.ServiceModel
{

    [Route("/v1/mailboxes/mails/{MailId}/encrypted", Verbs="POST", Notes = "\r\nGet the raw mail (encrypted) for the given mail id for the given username.\r\n")]
    [Tag("mailboxes")]
    public class GetEncryptedMail : IReturn<byte[]>, IPost
    {
        public string Username { get; set; }
        public string MailId { get; set; }
    }

}

/*
 * Request DTO that fetches one mail as bytes; unlike GetEncryptedMail, it also carries a one-time
 * encryption key field.
 */
using ServiceStack;

namespace DalmeRia.ServiceModel
{

    [Route("/v1/mailboxes/mails/{MailId}", Verbs="POST", Notes = "\r\nGet the mail for the given mail id for the given username.\r\n")]
    [Tag("mailboxes")]
    public class GetMail : IReturn<byte[]>, IPost
    {
        public string Username { get; set; }
        public string MailId { get; set; }
        public string OneTimeEncryptionKey { get; set; }
    }

}

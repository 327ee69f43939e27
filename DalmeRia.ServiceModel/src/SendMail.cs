/*
 * Request DTO that posts raw mail bytes with an explicit recipient list and a one-time key for the
 * given user; nothing is returned.
 */
using System.Collections.Generic;
using ServiceStack;

namespace DalmeRia.ServiceModel
{

    [Route("/v1/mailboxes/mails/send", Verbs="POST", Notes = "\r\nEncrypt and send a mail.\r\n")]
    [Tag("mailboxes")]
    public class SendMail : IReturnVoid, IPost
    {
        public string Username { get; set; }
        public List<string> Recipients { get; set; }
        public string OneTimeEncryptionKey { get; set; }
        public byte[] MailData { get; set; }
    }

}

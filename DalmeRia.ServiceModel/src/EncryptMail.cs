/*
 * Request DTO for encrypting a mail file given by path and, if asked, sending it straight away.
 * The response is an EncryptMailResult that names the produced files and the address the transport
 * mail must go to.
 */
using ServiceStack;

namespace DalmeRia.ServiceModel
{

    [Route("/v1/mails/encrypt", Verbs="POST", Notes = "\r\nEncrypt and optionally send a mail in internet email format.\r\n")]
    [Tag("Process mails")]
    public class EncryptMail : IReturn<EncryptMailResult>
    {
        [ApiMember(IsRequired = true, Description = "Full file name of the mail to be encrypted")]
        public string InFilename { get; set; }

        [ApiMember(Description = "Full file name used to store the encrypted mail")]
        public string OutFilename { get; set; }

        [ApiMember(Description = "One time encryption key used to encrypt the mail for recipients who do not have an FENNEDOR account")]
        public string OneTimeEncryptionKey { get; set; }

        /// <summary>
        /// Defaults to TransportMail, the first enum member, when the field is omitted; RawFiles
        /// instead fills the separate data, envelope and signature paths of the result.
        /// </summary>
        [ApiMember(Description = "Special use case. May be set to `RawFiles`")]
        public EncryptMailOutputType OutputType { get; set; }

        [ApiMember(Description = "If set to true, then the mail will be sent immediately through the service. In this case no OutFilename is created")]
        public bool SendAfterEncryption { get; set; }

        [ApiMember(Description = "Options to set the position of the dialog")]
        public DialogOptions DialogOptions { get; set; }

    }
}

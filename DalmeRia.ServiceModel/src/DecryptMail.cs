/*
 * Request DTO for decrypting a mail file through a dialog. The caller passes the input path, an
 * optional output path, an optional one-time key, and optional sender and subject text for the
 * dialog. The response is a DecryptMailResult.
 */
using ServiceStack;

namespace DalmeRia.ServiceModel
{

    [Route("/v1/mails/decrypt", Verbs="POST", Notes = "\r\nDecrypt a FENNEDOR encrypted mail.\r\n")]
    [Tag("Process mails")]
    public class DecryptMail : IReturn<DecryptMailResult> 
    {
        [ApiMember(IsRequired = true, Description = "Full file name of the mail to be decrypted")]
        public string InFilename { get; set; }

        [ApiMember(Description = "Full file name used to store the decrypted mail")]
        public string OutFilename { get; set; }

        [ApiMember(Description = "Sender address (Optional parameter. Displayed in the dialog if specified.)")]
        public string SenderAddress { get; set; }

        [ApiMember(Description = "Subject (Optional parameter. Displayed in the dialog if specified.)")]
        public string Subject { get; set; }

        [ApiMember(Description = "One time encryption key used to decrypt the mail (optional)")]
        public string OneTimeEncryptionKey { get; set; }

        /// <summary>
        /// Wraps a WindowBounds in ParentBounds that describes the caller's window.
        /// </summary>
        [ApiMember(Description = "Options to set the position of the dialog")]
        public DialogOptions DialogOptions { get; set; }
    }
}

/*
 * Request DTO for decrypting a mail file with no dialog, posted to a sub-route of the DecryptMail
 * path. Compared with DecryptMail, it has no sender, subject or DialogOptions fields, and it
 * returns the same DecryptMailResult.
 */
using ServiceStack;

namespace DalmeRia.ServiceModel
{

    [Route("/v1/mails/decrypt/without-dialog", Verbs="POST", Notes = "\r\nDecrypt a FENNEDOR encrypted mail without dialog.\r\n")]
    [Tag("Process mails")]
    public class DecryptMailWithoutDialog : IReturn<DecryptMailResult> 
    {
        [ApiMember(IsRequired = true, Description = "Full file name of the mail to be decrypted")]
        public string InFilename { get; set; }

        [ApiMember(Description = "Full file name used to store the decrypted mail")]
        public string OutFilename { get; set; }

        [ApiMember(Description = "One time encryption key used to decrypt the mail (optional)")]
        public string OneTimeEncryptionKey { get; set; }

    }
}

/*
 * Response to EncryptMail. Which file name fields are filled depends on the requested OutputType:
 * TransportMail fills TransportMessageFilename, while RawFiles fills the three separate encrypted
 * data, envelope and signature names.
 */
using ServiceStack;

namespace DalmeRia.ServiceModel
{

    public class EncryptMailResult
    {
        [ApiMember(Description = "E-mail address to which the transport mail must be sent")]
        public string RecipientAddress { get; set; }

        [ApiMember(Description = "File name of the generated transport mail (Only for OutputType=TransportMail)")]
        public string TransportMessageFilename { get; set; }

        [ApiMember(Description = "File name of the encrypted mail data (Only for OutputType=RawFiles)")]
        public string EncryptedMessageFilename { get; set; }

        [ApiMember(Description = "File name of the envelope data (Only for OutputType=RawFiles)")]
        public string EnvelopeFilename { get; set; }

        [ApiMember(Description = "File name of the signature data (Only for OutputType=RawFiles)")]
        public string SignatureFilename { get; set; }
    }

}

using System.IO;
using MimeKit;

namespace Fennedor.Client.Transport
{
    /// <summary>
    /// Builds the transport mail that carries a FENNEDOR message through ordinary mail.
    /// </summary>
    public static class TransportMessageBuilder
    {
        /// <summary>
        /// The content type of the part that holds the encrypted message.
        /// </summary>
        public const string MessageContentType = "application/securemail";

        private const string MessageFileName = "fennedor.securemail";
        private const string EnvelopeFileName = "fennedor.envelope.json";
        private const string SignatureFileName = "fennedor.signature.asc";

        /// <summary>
        /// A multipart/mixed mail from the sender to the recipient user name (a bare local part) with
        /// the message (application/securemail), the envelope (application/json) and the signature
        /// (application/pgp-signature) as base64 attachments. The parts read the files until the
        /// caller disposes their content streams.
        /// </summary>
        public static MimeMessage Build(string sender, string recipientUsername, string subject,
            string messageFileName, string envelopeFileName, string signatureFileName)
        {
            var message = new MimeMessage();
            message.From.Add(MailboxAddress.Parse(sender));
            message.To.Add(new MailboxAddress(string.Empty, recipientUsername));
            message.Subject = subject;

            var multipart = new Multipart("mixed")
            {
                CreateAttachment(messageFileName, MessageContentType, MessageFileName),
                CreateAttachment(envelopeFileName, "application/json", EnvelopeFileName),
                CreateAttachment(signatureFileName, "application/pgp-signature", SignatureFileName)
            };
            message.Body = multipart;

            return message;
        }

        private static MimePart CreateAttachment(string fileName, string contentType, string attachmentName)
        {
            return new MimePart(ContentType.Parse(contentType))
            {
                Content = new MimeContent(File.OpenRead(fileName)),
                ContentDisposition = new ContentDisposition(ContentDisposition.Attachment),
                ContentTransferEncoding = ContentEncoding.Base64,
                FileName = attachmentName
            };
        }
    }
}

using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using MimeKit;

namespace Fennedor.Client.Utils
{
    /// <summary>
    /// Sender and recipients of a FENNEDOR message, sent beside it in the transport mail.
    /// </summary>
    public class FennedorEnvelope
    {
        public MailboxAddress From { get; set; }

        public InternetAddressList To { get; } = new InternetAddressList();

        /// <summary>
        /// Writes the addresses as UTF-8 JSON: <c>{"From":"a@example.com","To":["b@example.com"]}</c>.
        /// </summary>
        public void SaveToFile(string fileName)
        {
            var envelope = new
            {
                From = From?.Address,
                To = To.Mailboxes.Select(mailbox => mailbox.Address).ToArray()
            };
            File.WriteAllText(fileName, JsonSerializer.Serialize(envelope), new UTF8Encoding(false));
        }
    }
}

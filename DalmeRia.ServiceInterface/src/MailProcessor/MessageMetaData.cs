using System;
using System.Collections.Generic;
using System.Linq;
using MimeKit;

namespace DalmeRia.ServiceInterface.MailProcessor
{
  /// <summary>
  /// [MessageMetaData] contains the subject, the sender and the list of recipients for a MIME message.
  /// </summary>
  public class MessageMetaData
  {
    /// <summary>
    /// Gets the sender (FROM) address.
    /// </summary>
    /// <value>The FROM address.</value>
    public string SenderAddress { get; private set; }

    /// <summary>
    /// Gets the recipient (TO) and carbon-copy (CC) list.
    /// </summary>
    /// <value>The TO list.</value>
    public List<string> RecipientAddresses { get; private set; }


    /// <summary>
    /// Gets the subject.
    /// </summary>
    /// <value>The subject.</value>
    public string Subject { get; private set; }

    /// <summary>
    /// Create instance of <see cref="MessageMetaData"/>
    /// </summary>
    public static MessageMetaData Create(string senderAddress, List<string> recipientAddresses, string subject)
    {
      return new MessageMetaData { SenderAddress = senderAddress, RecipientAddresses = recipientAddresses, Subject = subject };
    }

    /// <summary>
    /// Parses the specified mail message and returns a <see cref="MessageMetaData"/> instance containing all fennedor related envelope information
    /// </summary>
    /// <param name="message">The mail message.</param>
    public static MessageMetaData Parse(MimeMessage message)
    {
      ValidateMessage(message);

      return new MessageMetaData
      {
        SenderAddress = GetSenderAddress(message),
        RecipientAddresses = new List<string>(GetRecipientAddresses(message)),
        Subject = message.Subject
      };
    }

    /// <summary>
    /// Validates whether the message is valid.
    /// </summary>
    /// <param name="message">The mail message.</param>
    private static void ValidateMessage(MimeMessage message)
    {
      if (message.From.Count != 1)
      {
        throw new Exception("The message must contain exact one FROM header field");
      }

      if (message.Bcc.Count > 0)
      {
        throw new Exception("The message must not contain BCC recipients.");
      }

      if (String.IsNullOrEmpty(message.Subject))
      {
        throw new Exception("The message subject must not be empty");
      }
    }

    /// <summary>
    /// Maps the sender (FROM) address of the given mail message.
    /// </summary>
    /// <param name="message">The mail message.</param>
    private static string GetSenderAddress(MimeMessage message)
    {
      return message.From.Mailboxes.First().Address.ToLower();
    }

    /// <summary>
    /// Maps the recipient (TO & CC) addresses of the given mail message.
    /// </summary>
    /// <param name="message">The mail message</param>
    private static IEnumerable<string> GetRecipientAddresses(MimeMessage message)
    {
      var recipients = new HashSet<string>();

      foreach (var to in message.To.Mailboxes.Select(x => x.Address.ToLower()))
      {
        recipients.Add(to);
      }

      foreach (var cc in message.Cc.Mailboxes.Select(x => x.Address.ToLower()))
      {
        recipients.Add(cc);
      }

      return recipients;
    }
  }
}

using System.Collections.Generic;
using System.Linq;
using Fennedor.Common;

namespace DalmeRia.ServiceInterface.MailProcessor
{
  /// <summary>
  /// Everything the encryption of one mail needs and produces.
  /// </summary>
  public class EncryptionContext
  {
    public MessageMetaData MessageData { get; set; }

    public FennedorAccount Sender { get; set; }

    public List<IFennedorRecipient> Recipients { get; set; } = new List<IFennedorRecipient>();

    /// <summary>
    /// The passphrase for recipients without key; null when none was given.
    /// </summary>
    public string OneTimeEncryptionKey { get; set; }

    public bool HasRecipientsWithoutKey => Recipients.Any(recipient => recipient.PublicKey == null);

    /// <summary>
    /// The encrypted message (ASCII-armoured OpenPGP).
    /// </summary>
    public string FennedorMessageFilename { get; set; }

    public string FennedorEnvelopeFilename { get; set; }

    public string FennedorSignatureFilename { get; set; }
  }
}

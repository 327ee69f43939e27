using System;
using System.IO;
using System.Linq;
using System.Text;
using MimeKit;
using Org.BouncyCastle.Bcpg;
using Fennedor.Client.Transport;
using Fennedor.Client.Utils;

namespace DalmeRia.ServiceInterface.MailProcessor
{
  /// <summary>
  /// Everything the decryption of one mail file needs: the file is either a transport mail or the raw
  /// encrypted message.
  /// </summary>
  public class DecryptionContext
  {
    private const string ArmorHeader = "-----BEGIN PGP MESSAGE-----";

    public FileFormat InputFileFormat { get; }

    public MessageMetaData MessageData { get; set; }

    /// <summary>
    /// The raw encrypted message: the input file itself, or a temporary file with the message taken
    /// out of the transport mail.
    /// </summary>
    public string SecureMailFile { get; }

    public string OneTimeEncryptionKey { get; set; }

    /// <summary>
    /// Throws a <see cref="FormatException"/> when the file is neither an OpenPGP message nor a
    /// transport mail with an application/securemail part.
    /// </summary>
    public DecryptionContext(string inFileName)
    {
      if (IsOpenPgpMessage(inFileName))
      {
        InputFileFormat = FileFormat.Rpm;
        SecureMailFile = inFileName;
        return;
      }

      InputFileFormat = FileFormat.Mime;
      SecureMailFile = ExtractSecureMail(inFileName);
    }

    /// <summary>
    /// ASCII armour, or a binary packet that starts an encrypted message (PKESK, SKESK or marker).
    /// </summary>
    private static bool IsOpenPgpMessage(string fileName)
    {
      var head = new byte[1024];
      int length;
      using (var stream = File.OpenRead(fileName))
      {
        length = stream.ReadAtLeast(head, head.Length, false);
      }

      if (length == 0)
      {
        return false;
      }

      if ((head[0] & 0x80) != 0)
      {
        var tag = (PacketTag)((head[0] & 0x40) != 0 ? head[0] & 0x3f : (head[0] >> 2) & 0x0f);
        return tag == PacketTag.PublicKeyEncryptedSession || tag == PacketTag.SymmetricKeyEncryptedSessionKey || tag == PacketTag.Marker;
      }

      return Encoding.ASCII.GetString(head, 0, length).TrimStart().StartsWith(ArmorHeader, StringComparison.Ordinal);
    }

    private static string ExtractSecureMail(string fileName)
    {
      var message = MimeMessage.Load(fileName);
      var securePart = message.BodyParts.OfType<MimePart>()
        .FirstOrDefault(part => part.ContentType.MimeType.Equals(TransportMessageBuilder.MessageContentType, StringComparison.OrdinalIgnoreCase));
      if (securePart == null)
      {
        throw new FormatException("The file is not a FENNEDOR transport mail");
      }

      var secureMailFile = Path.GetTempFileName();
      using (var stream = File.Create(secureMailFile))
      {
        securePart.Content.DecodeTo(stream);
      }

      return secureMailFile;
    }
  }
}

/*
 * Encrypts a MIME mail file for its recipients and produces three outputs, each recorded in a
 * shared EncryptionContext: the encrypted message, an envelope file and a signature file.
 * InitEncryptionContext must run first. It parses the sender and recipients, loads the sender's
 * account from that sender's session and looks up each recipient's public key. EncodeMail then
 * checks the one-time key, encrypts the mail, writes the envelope and signs the message and
 * envelope. The signing step reads the paths that the two earlier steps stored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using MimeKit;
using Org.BouncyCastle.Security;
using Fennedor.Common;
using Microsoft.Extensions.Logging;
using Fennedor.Client;
using Fennedor.Client.Utils;

namespace DalmeRia.ServiceInterface.MailProcessor
{
  /// <summary>
  /// Converts a given mail to a FENNEDOR encrypted mail.
  /// </summary>
  public class MailEncoder
  {
    private readonly IFennedorSessionManager _fennedorSessionManager;
    private readonly KeyStore.IPublicKeyStore _keyStore;

    public EncryptionContext EncryptionContext => _context;

    private readonly EncryptionContext _context = new EncryptionContext();

    /// <summary>
    /// Create an instance of <see cref="MailEncoder"/>.
    /// </summary>
    public MailEncoder(IFennedorSessionManager fennedorSessionManager, KeyStore.IPublicKeyStore keyStore)
    {
      _fennedorSessionManager = fennedorSessionManager;
      _keyStore = keyStore;
    }

    /// <summary>
    /// Initializes the encoding context
    /// </summary>
    public async Task InitEncryptionContext(string inFileName)
    {
      var mail = await MimeMessage.LoadAsync(inFileName);
      
      _context.MessageData = MessageMetaData.Parse(mail);

      var fennedorSession = _fennedorSessionManager.GetSession(_context.MessageData.SenderAddress);
      if (fennedorSession != null)
      {
        _context.Sender = await fennedorSession.GetFennedorAccountAsync();
      }

      // The sender's account is passed both to the encryption call and to the transport signature
      // generator, so encoding cannot go on without it.
      if (_context.Sender == null)
      {
        throw new Exception("No private key found for: " + _context.MessageData.SenderAddress);
      }

      _context.Recipients = await GetFennedorRecipients(_context.MessageData.RecipientAddresses);
    }


    /// <summary>
    /// Encrypts a mail.
    /// </summary>
    private async Task EncryptMail(string inFileName, string outFileName)
    {
      await FennedorEncoder.EncryptFileAsync(inFileName, outFileName, _context.Sender, _context.Recipients, _context.OneTimeEncryptionKey);
      _context.FennedorMessageFilename = outFileName;
    }

    /// <summary>
    /// Encodes a mail.
    /// </summary>
    public async Task EncodeMail(string inFileName, string outFileName)
    {
      // Recipients without a public key can only be reached through the one-time key, so encoding
      // stops here when that key is null or empty.
      if (_context.HasRecipientsWithoutKey == true && string.IsNullOrEmpty(_context.OneTimeEncryptionKey))
      {
        throw new Exception("Recipients without key found, but no one time encryption key was provided.");
      }

      LogContext();
      await EncryptMail(inFileName, outFileName);
      // The envelope must exist before signing, because CreateSignatureFile reads both
      // FennedorMessageFilename and FennedorEnvelopeFilename from the context.
      CreateEnvelopeFile();
      CreateSignatureFile();
    }

    /// <summary>
    /// Creates the envelope file based on the email file.
    /// </summary>
    private void CreateEnvelopeFile()
    {
      // Path.GetTempFileName creates an empty, uniquely named file in the temp folder. The
      // envelope is written there and its path is kept in the context.
      var outFile = Path.GetTempFileName();

      var envelope = new FennedorEnvelope
      {
        From = MimeKit.MailboxAddress.Parse(_context.MessageData.SenderAddress),
      };

      foreach (var to in _context.MessageData.RecipientAddresses)
      {
        // MailboxAddress.Parse throws on an address it cannot parse. That would stop EncodeMail
        // after the encrypted file has already been written.
        envelope.To.Add(MailboxAddress.Parse(to));
      }

      envelope.SaveToFile(outFile);
      _context.FennedorEnvelopeFilename = outFile;
    }

    /// <summary>
    /// Creates the signature file based on the encrypted file.
    /// </summary>
    private void CreateSignatureFile()
    {
      var signatureFile = Path.GetTempFileName();
      var signatureGenerator = new TransportSignatureGenerator(_context.Sender);
      signatureGenerator.CreateSignature(_context.FennedorMessageFilename, _context.FennedorEnvelopeFilename, signatureFile);

      _context.FennedorSignatureFilename = signatureFile;
    }

    /// <summary>
    /// Get list of <see cref="IFennedorRecipient"/> for a given list of addresses.
    /// </summary>
    private async Task<List<IFennedorRecipient>> GetFennedorRecipients(List<string> recipientAddresses) 
    {

      var fennedorRecipients = new List<IFennedorRecipient>();
      
      foreach (var address in recipientAddresses)
      {
        // A missing key comes back as null and is stored as such, so the recipient stays in the
        // list without a key.
        var publicKey = await _keyStore.GetPublicKeyForAddress(address);
        var fennedorRecipient = new FennedorRecipient(address, publicKey);
        fennedorRecipients.Add(fennedorRecipient);
      }

      return fennedorRecipients;
    }

    private static readonly ILogger? Log = Solterix.Logging.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod()?.DeclaringType);

    private void LogContext()
    {
      Log.LogDebug("Encrypt mail for {sender}", _context.MessageData.SenderAddress);
      foreach (var recipient in _context.Recipients)
      {
        Log.LogDebug(" - Recipient {recipient} has key: {hasKey}", recipient.Address, recipient.PublicKey != null);
      }
      // Logs -1 when no one-time key is set, which tells it apart from an empty key of length 0.
      // Only the length is logged, not the key.
      Log.LogDebug(" - Passphrase length: {passphraseLength}", _context.OneTimeEncryptionKey?.Length ?? -1);
    }
}
}

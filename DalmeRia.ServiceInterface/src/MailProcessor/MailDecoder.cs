using System;
using System.IO;
using System.Threading.Tasks;
using MimeKit;
using Fennedor.Client;
using Fennedor.Client.Utils;
using Fennedor.Common;

namespace DalmeRia.ServiceInterface.MailProcessor
{
  /// <summary>
  /// Converts a given FENNEDOR encrypted mail to the original mail.
  /// </summary>
  public class MailDecoder
  {
    private readonly IFennedorSessionManager _fennedorSessionManager;

    /// <summary>
    /// The decryption context.
    /// Contains all relevant information for the decryption process.
    /// </summary>
    public DecryptionContext DecryptionContext => _context;
    private DecryptionContext _context;

    /// <summary>
    /// Create an instance of <see cref="MailDecoder"/>
    /// </summary>
    public MailDecoder(IFennedorSessionManager fennedorSessionManager)
    {
      _fennedorSessionManager = fennedorSessionManager;
    }

    /// <summary>
    /// Get information about the data
    /// </summary>
    public void InitDecryptionContext(string inFileName)
    {
      _context = new DecryptionContext(inFileName);

      switch (_context.InputFileFormat)
      {
        case FileFormat.Mime:
          var message = MimeMessage.Load(inFileName);
          _context.MessageData = MessageMetaData.Parse(message);
          break;
        case FileFormat.Rpm:
          _context.MessageData = null;
          break;
        default:
          throw new FormatException("Invalid input file format");
      }

      if (_context == null)
      {
        throw new FormatException("Unable to create decryption context");
      }
    }

    /// <summary>
    /// Get encryption information from the message.
    /// </summary>
    public FennedorMessageEncryptionInfo GetMessageEncryptionInfo()
    {
      using var inStream = File.OpenRead(_context.SecureMailFile);
      return FennedorDecoder.GetMessageEncryptionInfo(inStream);
    }

    /// <summary>
    /// Decode a FENNEDOR encrypted mail 
    /// </summary>
    public async Task<DecryptionResult> DecodeMail(string outFileName)
    {
      var verificationResult = await FennedorDecoder.DecryptFileAsync(_context.SecureMailFile, outFileName, _fennedorSessionManager, _context.OneTimeEncryptionKey);

      return new DecryptionResult
      {
        HasSignature = verificationResult != null, 
        SignatureIsValid = verificationResult?.SignatureValid ?? false,
        SignerUserId = verificationResult?.SignerUserId,
        SignerKeyId = verificationResult?.SignerKeyId
      };
    }
  }
}

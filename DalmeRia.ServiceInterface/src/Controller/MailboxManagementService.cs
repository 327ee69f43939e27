using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Fennedor.Common;
using DalmeRia.ServiceModel;
using DalmeRia.ServiceModel.Pagination;
using ServiceStack;

namespace DalmeRia.ServiceInterface.Controller
{
  public class MailboxManagementService : BaseService
  {
    /// <summary>
    /// Get Inbox.
    /// </summary>
    /// <returns>
    /// List of <see cref="MailboxItem"/> for the specified page and filter.
    /// </returns>
    [Authenticate]
    public async Task<object> Any(GetInbox request)
    {
      var fennedorSession = GetFennedorSessionByUsername(request.Username);

      var pagedList = await fennedorSession.GetInboxAsync(request.Page, request.RowsPerPage, request.Filter);

      var list = pagedList.Rows.ConvertTo<List<MailboxItem>>();

      return new PagedListResponse<MailboxItem> { Data = list, Total = pagedList.TotalRows };
    }

    /// <summary>
    /// Get Outbox.
    /// </summary>
    /// <returns>
    /// List of <see cref="MailboxItem"/> for the specified page and filter.
    /// </returns>
    [Authenticate]
    public async Task<object> Any(GetOutbox request)
    {
      var fennedorSession = GetFennedorSessionByUsername(request.Username);

      var pagedList = await fennedorSession.GetOutboxAsync(request.Page, request.RowsPerPage, request.Filter);

      var list = pagedList.Rows.ConvertTo<List<MailboxItem>>();

      return new PagedListResponse<MailboxItem> { Data = list, Total = pagedList.TotalRows };
    }

    /// <summary>
    /// Gets a specified mail and returns the decryption result.
    /// </summary>
    /// <param name="request">The request <see cref="GetMail"/>.</param>
    /// <returns>The decrypted message as byte[].</returns>
    [Authenticate]
    public async Task<object> Any(GetMail request)
    {
      var fennedorSession = GetFennedorSessionByUsername(request.Username);

      var mailData = await fennedorSession.GetMailAsync(request.MailId);
      await using var encryptedStream = new MemoryStream(mailData);
      await using var decryptedStream = new MemoryStream();

      await FennedorDecoder.DecryptStreamAsync(encryptedStream, decryptedStream, FennedorSessionManager, request.OneTimeEncryptionKey);
      return decryptedStream.ToArray();
    }

    /// <summary>
    /// Gets the specified encrypted mail from FENNEDOR Cloud.
    /// </summary>
    /// <param name="request">The request <see cref="GetEncryptedMail"/>.</param>
    /// <returns>The encrypted message as byte[].</returns>
    [Authenticate]
    public async Task<object> Any(GetEncryptedMail request)
    {
      var fennedorSession = GetFennedorSessionByUsername(request.Username);
      return await fennedorSession.GetMailAsync(request.MailId);
    }

    /// <summary>
    /// Sends the specified mail [MailData] to the specified recipients [Recipients].
    /// </summary>
    /// <param name="request">The request <see cref="SendMail"/></param>
    [Authenticate]
    public async Task Any(SendMail request)
    {
      var fennedorSession = GetFennedorSessionByUsername(request.Username);
      var sender = await fennedorSession.GetFennedorAccountAsync();

      var oneTimeEncryptionKey = request.OneTimeEncryptionKey;
      var recipients = new List<IFennedorRecipient>();

      foreach (var address in request.Recipients)
      {
        var publicKeyString = await fennedorSession.GetPublicKeyByAddressAsync(address);
        var publicKey = publicKeyString != null ? Solterix.Pgp.PgpUtils.LoadPublicKeyFromString(publicKeyString) : null;
        recipients.Add(new FennedorRecipient(address, publicKey));
      }

      if (recipients.Any(x => x.PublicKey == null) && string.IsNullOrEmpty(oneTimeEncryptionKey))
      {
        throw new Exception("A one time encryption key is required, because no public key found for at least one recipient.");
      }

      await using var ms = new MemoryStream(request.MailData);
      var mimeMessage = await MimeKit.MimeMessage.LoadAsync(ms);
      // Reset position, since we read this stream before
      ms.Position = 0;

      await using var encryptedStream = new MemoryStream();
      await FennedorEncoder.EncryptStreamAsync(ms, encryptedStream, sender, recipients, oneTimeEncryptionKey);
      encryptedStream.Position = 0;
      fennedorSession.SendMail(request.Recipients, mimeMessage.Subject, encryptedStream);
    }

    /// <summary>
    /// Deletes a specified mail.
    /// </summary>
    /// <param name="request">The request <see cref="DeleteMail"/>.</param>
    [Authenticate]
    public async Task Any(DeleteMail request)
    {
      var fennedorSession = GetFennedorSessionByUsername(request.Username);

      await fennedorSession.DeleteMailAsync(request.MailId);
    }
  }
}

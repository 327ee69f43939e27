/*
 * Encrypts and decrypts mail files on request, asking the connected desktop UI for permission over
 * SignalR when needed. Encryption builds an EncryptionContext through a fresh MailEncoder, shows a
 * permission dialog, and writes the encrypted parts. The result is then uploaded through the
 * sender's Fennedor session, wrapped into a MIME transport mail, or returned as raw file paths.
 * Decryption first checks whether any account holds a private key for the message. If none does, a
 * one-time passphrase is required, taken either from the dialog or directly from the request.
 * Every public handler first calls DesktopService.Current.CheckReadyState before touching files or
 * the UI.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using MimeKit;
using Fennedor.Client.Transport;
using Fennedor.Common;
using DalmeRia.ServiceInterface.Exceptions;
using DalmeRia.ServiceInterface.MailProcessor;
using DalmeRia.ServiceInterface.Utils;
using Solterix.Logging;
using Solterix.Pgp;
using Solterix.SignalR;
using Solterix.SignalR.ClientRpc;
using DalmeRia.ServiceModel;
using ServiceStack;
using ServiceStack.Web;

namespace DalmeRia.ServiceInterface.Controller;

public class MailProcessingService : BaseService
{
    private static readonly ILogger _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType!);

    public IConfiguration Configuration { get; set; }

    public IMailProcessorFactory MailProcessorFactory { get; set; }

    public IHubContext<MessagingHub> MessagingHubContext { get; set; }

    public IClientRpcService ClientRpcService { get; set; }

    public async Task<object> Any(EncryptMail request)
    {
        DesktopService.Current.CheckReadyState();
        
        // An empty or missing OutFilename falls back to a fresh temp file path.
        string outFilename = string.IsNullOrEmpty(request.OutFilename) ? Path.GetTempFileName() : request.OutFilename;
        // Only the raw files go to OutFilename; a transport mail is written there from the encrypted file.
        EncryptionContext context = await EncryptMail(request, request.OutputType == EncryptMailOutputType.RawFiles ? outFilename : Path.GetTempFileName());

        // Sending takes priority over OutputType. For example, SendAfterEncryption with
        // TransportMail uploads the mail and writes no transport file, returning an empty
        // EncryptMailResult.
        if (request.SendAfterEncryption == true)
        {
            EncryptMailResult result = UploadEncryptedMail(context);
            
            // Cleanup
            CleanupTempFiles(context);
            
            return result;
        }

        if (request.OutputType == EncryptMailOutputType.TransportMail)
        {
            object result = await CreateTransportMessage(context, outFilename);
            
            // Cleanup
            CleanupTempFiles(context);

            return result;
        }

        // For RawFiles without sending, no cleanup runs, because the returned paths point at the
        // encrypted files the caller will read.
        return ReturnRawFiles(context);
    }

    private async Task<EncryptionContext> EncryptMail(EncryptMail request, string outFilename)
    {
        // A new encoder per request; its EncryptionContext carries the sender, recipients and
        // one-time key between the steps below.
        MailEncoder encoder = MailProcessorFactory.CreateMailEncoder();
        // Must run before the dialog, because the dialog reads sender, recipients and subject from
        // the context it fills.
        await encoder.InitEncryptionContext(request.InFilename);
        
        EncryptionDialogResult result =
            await RequestEncryptionPermission(encoder.EncryptionContext, request.OneTimeEncryptionKey, request.DialogOptions);
        // The dialog's passphrase replaces the one from the request. The user may edit it, and
        // whatever comes back, including null, is used for encoding.
        encoder.EncryptionContext.OneTimeEncryptionKey = result.Passphrase;

        await encoder.EncodeMail(request.InFilename, outFilename);

        return encoder.EncryptionContext;
    }

    private async Task<EncryptionDialogResult> RequestEncryptionPermission(EncryptionContext context, string? oneTimeEncryptionKey, DialogOptions? dialogOptions)
    {
        IClientProxy uiClientProxy = GetUiClientProxy();
        ShowEncryptionDialog dialog = new ShowEncryptionDialog
        {
            Sender = context.MessageData!.SenderAddress,
            Recipients = context.Recipients.Select(r => new RecipientStatus()
            {
                Address = r.Address,
                HasKey =  r.PublicKey != null
            }).ToList(),
            Subject = context.MessageData!.Subject,
            Passphrase = oneTimeEncryptionKey,
            DialogOptions = dialogOptions,
            Timeout = Configuration.GetValue("App:PermissionRequestTimeout", 60)
        };
        
        try
        {
            TimeSpan timeout = TimeSpan.FromSeconds(dialog.Timeout);
            EncryptionDialogResult result = await ClientRpcService.InvokeClientMethod<ShowEncryptionDialog, EncryptionDialogResult>(uiClientProxy, dialog, timeout);

            // A null AllowEncryption counts as a refusal, the same as false.
            if (result.AllowEncryption == true)
            {
                return result;
            }

            // Thrown inside try but not caught by the TaskCanceledException handler, so it reaches
            // the caller unchanged.
            throw new CanceledByUserException("Canceled by user");
        }
        catch (TaskCanceledException)
        {
            // The client call being cancelled after the timeout is reported as a dialog timeout
            // instead.
            throw new DialogTimeoutException("User dialog timeout");
        }
    }

    private object ReturnRawFiles(EncryptionContext context)
    {
        string recipientUsername = PgpUtils.KeyIdToString(context.Sender.GetSecretKey().GetPublicKey().KeyId);
        string domain = Configuration.GetValue("App:FennedorMailDomain", "smtp.secure-mail.example");

        string recipientAddress = $"{recipientUsername}@{domain}";
        return new EncryptMailResult
        {
            EncryptedMessageFilename = context.FennedorMessageFilename,
            EnvelopeFilename = context.FennedorEnvelopeFilename,
            SignatureFilename = context.FennedorSignatureFilename,
            RecipientAddress = recipientAddress
        };
    }
    
    private async Task<object> CreateTransportMessage(EncryptionContext context, string outFilename)
    {
        string recipientUsername = PgpUtils.KeyIdToString(context.Sender.GetSecretKey().GetPublicKey().KeyId);
        string domain = Configuration.GetValue("App:FennedorMailDomain", "smtp.secure-mail.example");
        
        string recipientAddress = $"{recipientUsername}@{domain}";

        // The builder receives the bare key-ID user name, not recipientAddress, together with the
        // three encrypted file paths.
        MimeMessage transportMessage = TransportMessageBuilder.Build(context.MessageData.SenderAddress, recipientUsername, context.MessageData.Subject, 
            context.FennedorMessageFilename, context.FennedorEnvelopeFilename, context.FennedorSignatureFilename);

        // Save transport message
        await transportMessage.WriteToAsync(outFilename);
        // Disposes the parts' content streams after the message is written and before the caller's
        // CleanupTempFiles deletes the source files.
        DisposeMessage(transportMessage);

        return new EncryptMailResult
        {
            TransportMessageFilename = outFilename,
            RecipientAddress = recipientAddress
        };
    }

    private EncryptMailResult UploadEncryptedMail(EncryptionContext context)
    {
        _log.LogDebug("Upload encrypted mail ...");
        
        using (FileStream mailReader = File.OpenRead(context.FennedorMessageFilename))
        {
            // The upload goes through the Fennedor session matching the sender address, addressed
            // to the original recipients.
            GetFennedorSessionByUsername(context.MessageData.SenderAddress)
                .SendMail(context.MessageData.RecipientAddresses, context.MessageData.Subject, mailReader);
        }
        // Runs after the using block has closed the read stream, so the file is no longer open
        // when it is deleted.
        File.Delete(context.FennedorMessageFilename);
        
        _log.LogDebug("Encrypted mail successfully uploaded");
        
        // An empty result; no file names or address are reported after upload.
        return new EncryptMailResult();
    }

    private void DisposeMessage(MimeMessage message)
    {
        // Proper cleanup of mime parts
        foreach (MimeEntity part in message.BodyParts)
        {
            // MimeKit's BodyParts already walks nested multiparts, so only leaf parts and embedded
            // messages need handling here.
            if (part is MimePart mimePart)
            {
                mimePart.Content?.Stream.Dispose();
            }
            else if (part is MessagePart { Message: not null } messagePart)
            {
                // Embedded message/rfc822 parts are not entered by BodyParts, so they are disposed
                // by recursion.
                DisposeMessage(messagePart.Message);
            }
        }
    }

    private void CleanupTempFiles(EncryptionContext context)
    {
        // All three deletes share one try, so a failure on one skips the ones after it.
        // File.Delete ignores a path that no longer exists, so the message file already removed
        // after upload causes no error.
        try
        {
            File.Delete(context.FennedorEnvelopeFilename);
            File.Delete(context.FennedorSignatureFilename);
            File.Delete(context.FennedorMessageFilename);
        }
        catch (Exception e)
        {
            _log.LogError(e, "Error while removing temp files. {Message}", e.Message);
        }
    }
    
    public async Task<object> Any(DecryptMail request)
    {
        DesktopService.Current.CheckReadyState();
        
        string outFilename = string.IsNullOrEmpty(request.OutFilename) ? Path.GetTempFileName() : request.OutFilename;
        
        MailDecoder decoder = MailProcessorFactory.CreateMailDecoder();
        decoder.InitDecryptionContext(request.InFilename);
        // Falls back to the sender and subject given in the request when the file carries no
        // message metadata, so the dialog still has something to show.
        if (decoder.DecryptionContext.MessageData == null)
        {
            decoder.DecryptionContext.MessageData =
                MessageMetaData.Create(request.SenderAddress, null, request.Subject);
        }

        FennedorMessageEncryptionInfo messageEncryptionInfo = decoder.GetMessageEncryptionInfo();

        bool oneTimeEncryptionKeyRequired = false;
        // A private key for any of the message's key IDs makes the passphrase optional. Without
        // one, a passphrase-protected message needs the one-time key, and any other message cannot
        // be decrypted.
        if (!await FennedorSessionManager.HasPrivateKey(messageEncryptionInfo.EncryptionKeyIds))
        {
            if (!messageEncryptionInfo.HasPassphrase)
            {
                throw new Exception("No account found with a valid decryption key.");
            }

            oneTimeEncryptionKeyRequired = true;
        }

        DecryptionDialogResult result = await RequestDecryptionPermission(decoder.DecryptionContext,
            oneTimeEncryptionKeyRequired, request.OneTimeEncryptionKey, request.DialogOptions);
        
        // The key for decoding comes from the dialog result, not the request.
        decoder.DecryptionContext.OneTimeEncryptionKey = result.Passphrase;

        DecryptionResult mailDecodeResult = await decoder.DecodeMail(outFilename);

        return new DecryptMailResult
        {
            Filename = outFilename,
            SignatureInfo = mailDecodeResult.ConvertTo<SignatureInfo>()
        };
    }
    
    public async Task<object> Any(DecryptMailWithoutDialog request)
    {
        DesktopService.Current.CheckReadyState();
        
        string outFilename = string.IsNullOrEmpty(request.OutFilename) ? Path.GetTempFileName() : request.OutFilename;
        
        MailDecoder decoder = MailProcessorFactory.CreateMailDecoder();
        decoder.InitDecryptionContext(request.InFilename);
        
        FennedorMessageEncryptionInfo messageEncryptionInfo = decoder.GetMessageEncryptionInfo();

        // Same key check as DecryptMail, but with no dialog. A missing key and a missing
        // passphrase raise distinct exception types so the caller can tell them apart.
        if (!await FennedorSessionManager.HasPrivateKey(messageEncryptionInfo.EncryptionKeyIds))
        {
            if (!messageEncryptionInfo.HasPassphrase)
            {
                throw new NoPrivateKeyFoundException("No account found with a valid decryption key");
            }

            if (string.IsNullOrEmpty(request.OneTimeEncryptionKey))
            {
                throw new OtekRequiredException("One time encryption key required");
            }
        }

        // Assigned even when a private key exists, in which case it may be null or empty.
        decoder.DecryptionContext.OneTimeEncryptionKey = request.OneTimeEncryptionKey;

        DecryptionResult mailDecodeResult = await decoder.DecodeMail(outFilename);

        return new DecryptMailResult
        {
            Filename = outFilename,
            SignatureInfo = mailDecodeResult.ConvertTo<SignatureInfo>()
        };
    }
    
    private async Task<DecryptionDialogResult> RequestDecryptionPermission(DecryptionContext context, bool oneTimeEncryptionKeyRequired, 
        string? oneTimeEncryptionKey, DialogOptions? dialogOptions)
    {
        IClientProxy uiClientProxy = GetUiClientProxy();
        ShowDecryptionDialog dialog = new ShowDecryptionDialog
        {
            Sender = context.MessageData?.SenderAddress,
            Subject = context.MessageData?.Subject,
            PassphraseRequired = oneTimeEncryptionKeyRequired,
            Passphrase = oneTimeEncryptionKey,
            DialogOptions = dialogOptions,
            Timeout = Configuration.GetValue("App:PermissionRequestTimeout", 60)
        };
        
        try
        {
            TimeSpan timeout = TimeSpan.FromSeconds(dialog.Timeout);
            DecryptionDialogResult result = await ClientRpcService.InvokeClientMethod<ShowDecryptionDialog, DecryptionDialogResult>(uiClientProxy, dialog, timeout);

            if (result.AllowDecryption == true)
            {
                return result;
            }

            throw new CanceledByUserException("Canceled by user");
        }
        catch (TaskCanceledException)
        {
            // Like the encryption dialog, a refusal raises CanceledByUserException and a timeout
            // raises DialogTimeoutException.
            throw new DialogTimeoutException("User dialog timeout");
        }
    }

    private IClientProxy GetUiClientProxy()
    {
        // Use the first available connection
        string clientId = SignalRConnections.ConnectedIds.FirstNonDefault();
        if (clientId == null)
        {
            throw new Exception("No client connected");
        }

        return MessagingHubContext.Clients.Client(clientId);
    }
}

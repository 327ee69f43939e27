/*
 * Client answer to the encryption dialog request: whether encryption may proceed and the
 * passphrase entered.
 */
using Solterix.SignalR;
using Solterix.SignalR.ClientRpc;


namespace DalmeRia.ServiceModel
{
    public class EncryptionDialogResult : ClientRpcResponse
    {
        public bool AllowEncryption { get; set; }
        public string Passphrase { get; set; }
    }
}

/*
 * Client answer to the decryption dialog request: whether decryption is allowed and the passphrase
 * entered.
 */
using Solterix.SignalR;
using Solterix.SignalR.ClientRpc;


namespace DalmeRia.ServiceModel
{
    public class DecryptionDialogResult : ClientRpcResponse
    {
        public bool AllowDecryption { get; set; }
        public string Passphrase { get; set; }
    }
}

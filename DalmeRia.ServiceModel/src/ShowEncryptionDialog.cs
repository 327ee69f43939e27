/*
 * Client RPC request sent over SignalR under the event name showEncryptionDialog, carrying the
 * sender, the subject, each recipient's key status and the dialog placement.
 */
using System.Collections.Generic;
using Solterix.SignalR.Attributes;
using Solterix.SignalR.ClientRpc;

namespace DalmeRia.ServiceModel
{

    [SignalREvent(Name = "showEncryptionDialog")]
    public class ShowEncryptionDialog : ClientRpcRequest
    {
        public string Sender { get; set; }
        public List<RecipientStatus> Recipients { get; set; }
        public string Subject { get; set; }
        /// <summary>
        /// Defaults to 60 unless the sender sets another value.
        /// </summary>
        public int Timeout { get; set; } = 60;
        public string Passphrase { get; set; }
        public DialogOptions DialogOptions { get; set; }
    }
}

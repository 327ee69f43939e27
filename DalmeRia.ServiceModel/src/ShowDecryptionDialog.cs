using Solterix.SignalR.Attributes;
using Solterix.SignalR.ClientRpc;

namespace DalmeRia.ServiceModel
{
    [SignalREvent(Name = "showDecryptionDialog")]
    public class ShowDecryptionDialog : ClientRpcRequest
    {
        public string Sender { get; set; }
        public string Subject { get; set; }
        public int Timeout { get; set; } = 60;
        /// <summary>
        /// Tells the client whether it must ask for a passphrase.
        /// </summary>
        public bool PassphraseRequired { get; set; }
        public string Passphrase { get; set; }
        public DialogOptions DialogOptions { get; set; }
    }
}

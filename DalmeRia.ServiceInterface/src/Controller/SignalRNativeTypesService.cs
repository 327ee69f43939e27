using DalmeRia.ServiceModel;
using ServiceStack;

namespace DalmeRia.ServiceInterface.Controller
{
    /// <summary>
    /// Empty handlers register the SignalR dialog request and result DTOs as service operations, so
    /// ServiceStack includes them in its metadata and native types.
    /// </summary>
    public class SignalRNativeTypesService : Service
    {
        public void Any(ShowEncryptionDialog request) { }
        public void Any(EncryptionDialogResult request) { }
        public void Any(ShowDecryptionDialog request) { }
        public void Any(DecryptionDialogResult request) { }
    }
}

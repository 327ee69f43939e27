/*
 * Reports whether a public key can be found for an address. A key that is found is added to the
 * key store.
 */
using System.Threading.Tasks;
using DalmeRia.ServiceInterface.KeyStore;
using DalmeRia.ServiceModel;

namespace DalmeRia.ServiceInterface.Controller;

public class PublicKeyManagementService : BaseService
{
    public IPublicKeyStore KeyStore { get; set; }

    public async Task<object> Any(HasPublicKey request)
    {
        DesktopService.Current.CheckReadyState();

        var publicKeyRing = await KeyStore.GetPublicKeyForAddress(request.Address);
        // A null result from the lookup means no key; anything else is kept through AddPublicKey
        // before answering.
        bool hasKey = publicKeyRing != null;

        if(hasKey)
        {
            KeyStore.AddPublicKey(publicKeyRing);
        }

        return new HasPublicKeyResult
        {
            HasKey = hasKey
        };
    }
}

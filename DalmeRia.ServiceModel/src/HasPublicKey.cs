/*
 * Request and response pair that asks whether an address has an account key; the result carries
 * only a HasKey flag.
 */
using ServiceStack;

namespace DalmeRia.ServiceModel
{
    [Route("/v1/public-keys/exists", Verbs="POST", Notes = "\r\nCheck if the given e-mail address has a valid FENNEDOR account and OpenPGP key.\r\n")]
    [Tag("Public keys")]
    public class HasPublicKey : IReturn<HasPublicKeyResult>, IPost
    {
        public string Address { get; set; }
    }

    public class HasPublicKeyResult
    {
        public bool HasKey { get; set; }
    }
    
}

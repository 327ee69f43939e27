/*
 * Key contracts for an organization's master keys and for the caller's own keys. Master keys can
 * be created, listed as current plus archived, or fetched by fingerprint. An organization can also
 * fetch only its current keys, or only its current public key with that key's fingerprint.
 * GetKeysRequest returns the account's Keys wrapped in a response.
 */
using ServiceStack;
using System.Collections.Generic;

namespace Fennedor.Client
{
    [Route("/organization/{OrgId}/keys/master", "POST")]
    public class CreateMasterKeyRequest : IReturnVoid
    {
        public virtual string OrgId { get; set; }
        
        public virtual Keys Keys { get; set; }
    }

    [Route("/organization/{OrgId}/keys/master", "GET")]
    public class GetMasterKeysRequest : IReturn<GetMasterKeysResponse>
    {
        public virtual string OrgId { get; set; }
    }

    public class GetMasterKeysResponse
    {
        /// <summary>
        /// The archived list starts empty, so a response with no archived keys still has a non-null
        /// list.
        /// </summary>
        public GetMasterKeysResponse()
        {
            ArchivedKeys = new List<ArchivedKeys>();
        }

        public virtual Keys CurrentKeys { get; set; }

        public virtual List<ArchivedKeys> ArchivedKeys { get; set; }
    }

    /// <summary>
    /// No verb is given, so this route matches any HTTP method; OrgId and Fingerprint both come
    /// from the path.
    /// </summary>
    [Route("/organization/{OrgId}/keys/master/{Fingerprint}")]
    public class GetMasterKeysByFingerprintRequest : IReturn<Keys>
    {
        public virtual string OrgId { get; set; }

        public virtual string Fingerprint { get; set; }
    }

    [Route("/organization/{OrgId}/keys/master-current", "GET")]
    public class GetCurrentMasterKeysRequest : IReturn<Keys>
    {
        public virtual string OrgId { get; set; }
    }

    [Route("/organization/{OrgId}/keys/master-current-public", "GET")]
    public class GetCurrentMasterPublicKeyRequest : IReturn<GetCurrentMasterPublicKeyResponse>
    {
        public virtual string OrgId { get; set; }
    }

    public class GetCurrentMasterPublicKeyResponse
    {
        public virtual string Key { get; set; }

        public virtual string Fingerprint { get; set; }
    }

    [Route("/account/keys", "GET")]
    public class GetKeysRequest : IReturn<GetKeysResponse>
    {
    }

    public class GetKeysResponse
    {
        public virtual Keys Keys { get; set; }
    }
}

/*
 * Signature details returned in DecryptMailResult: two flags plus the signer's user id and OpenPGP
 * key id.
 */
using ServiceStack;

namespace DalmeRia.ServiceModel
{

    public class SignatureInfo
    {
        [ApiMember(Description = "Indicates whether the encrypted message was signed")]
        public bool HasSignature { get; set; }

        /// <summary>
        /// Both flags default to false, so an unsigned mail and a badly signed one look alike here
        /// unless HasSignature is checked first.
        /// </summary>
        [ApiMember(Description = "Indicates whether the signature was valid. If not, the message was manipulated")]
        public bool SignatureIsValid { get; set; }

        [ApiMember(Description = "UserId (E-mail address) of the account who signed the message")]
        public string SignerUserId { get; set; }

        [ApiMember(Description = "OpenPGP KeyId of the key used to signed the message")]
        public string SignerKeyId { get; set; }
    }
    
}

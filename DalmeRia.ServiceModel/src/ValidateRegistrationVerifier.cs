/*
 * Confirmation step after RegisterAccount: posts the same address with the mailed PIN, named
 * RegistrationVerifier here, and returns nothing.
 */
using ServiceStack;

namespace DalmeRia.ServiceModel
{
    [Route("/v1/accounts/validate-verifier", Verbs = "POST", Notes = "\r\nConfirms a newly registered address. The address must match the address registered with `RegisterAccount`.\r\nThe PIN sent by mail to this address is used as `RegistrationVerifier`.\r\n")]
    [Tag("accounts")]
    public class ValidateRegistrationVerifier : IReturnVoid, IPost
    {
        [ApiMember(IsRequired = true, Description = "The e-mail address address to be verified")]
        public string Address { get; set; }

        /// <summary>
        /// Holds the same mailed PIN that CreateAccount takes as RegistrationPin, under a different
        /// name.
        /// </summary>
        [ApiMember(IsRequired = true, Description = "The PIN sent by mail")]
        public string RegistrationVerifier { get; set; }
    }
}

/*
 * First step of account sign-up: posts an address, which then gets a PIN that
 * ValidateRegistrationVerifier and CreateAccount later take.
 */
using ServiceStack;

namespace DalmeRia.ServiceModel
{
    [Route("/v1/accounts/register", Verbs = "POST", Notes = "\r\nRegister an e-mail address to create a new FENNEDOR account. A PIN is sent to the specified address to perform a verification.\r\n")]
    [Tag("accounts")]
    public class RegisterAccount : IReturnVoid, IPost
    {
        [ApiMember(IsRequired = true, Description = "The e-mail address address to be registered")]
        public string Address { get; set; }
    }
}

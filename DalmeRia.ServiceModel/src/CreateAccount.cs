/*
 * Request DTO for the account creation step that follows RegisterAccount: the service receives the
 * verified address, the password for the new account and the PIN mailed to that address, and
 * returns no body.
 */
using ServiceStack;

namespace DalmeRia.ServiceModel
{
    [Route("/v1/accounts/create", Verbs = "POST", Notes = "\r\nCreates an account for a newly registered address.\r\nThe address must match the address registered with `RegisterAccount`.\r\nThe PIN sent by mail to this address is used as `RegistrationPin`.\r\n")]
    [Tag("accounts")]
    public class CreateAccount : IReturnVoid, IPost
    {
        [ApiMember(IsRequired = true, Description = "The e-mail address which was verified")]
        public string Address { get; set; }

        [ApiMember(IsRequired = true, Description = "The password for the new account")]
        public string Password { get; set; }

        [ApiMember(IsRequired = true, Description = "The PIN sent by mail")]
        public string RegistrationPin { get; set; }
    }
}

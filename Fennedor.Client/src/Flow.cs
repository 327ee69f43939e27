/*
 * Account lifecycle contracts to change the password, delete the current account, and create an
 * account at registration. Password change and registration both send a Keys object along with the
 * password data, and none of them returns a body.
 */
using ServiceStack;

namespace Fennedor.Client
{
    [Route("/account/change-password", "POST")]
    public class ChangePasswordRequest : IReturnVoid
    {
        public virtual string OldPassword { get; set; }

        public virtual string NewPassword { get; set; }

        public virtual Keys Keys { get; set; }
    }

    [Route("/account/delete", "DELETE")]
    public class DeleteCurrentAccountRequest : IReturnVoid
    {
    }

    /// <summary>
    /// The route has no placeholders, so every field travels in the POST body.
    /// </summary>
    [Route("/registration/create-account", "POST")]
    public class CreateAccountRequest : IReturnVoid
    {
        public virtual string Address { get; set; }

        public virtual string RegistrationVerifier { get; set; }

        public virtual string PasswordHash { get; set; }
        
        public virtual Keys Keys { get; set; }

        public virtual string AffiliateTokenId { get; set; }

        public virtual string OrgCreationTokenId { get; set; }

        public virtual Organization OrganizationInfo { get; set; }
    }
}

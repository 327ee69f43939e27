/*
 * Password reset contracts. POST adds a reset request, sending a Token on top of the
 * PasswordResetRequest fields, and returns contact addresses. DELETE removes a request by UserId.
 */
using System.Collections.Generic;


using ServiceStack;

namespace Fennedor.Client
{
    /// <summary>
    /// Inherits PasswordResetRequest, so those fields plus Token form the POST body.
    /// </summary>
    [Route("/password-reset-request", "POST")]
    public class AddPasswordResetRequestRequest
    : PasswordResetRequest, IReturn<AddPasswordResetRequestResponse>
    {
        public virtual string Token { get; set; }
    }

    public class AddPasswordResetRequestResponse
    {
        public virtual IEnumerable<string> ContactAddresses { get; set; }
    }

    [Route("/password-reset-request", "DELETE")]
    public class DeletePasswordResetRequestRequest : IReturnVoid
    {
        public virtual string UserId { get; set; }
    }
}

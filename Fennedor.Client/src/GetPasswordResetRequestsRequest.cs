/*
 * Lists password-reset requests; it takes no parameters and returns a sequence.
 */
using ServiceStack;
using System.Collections.Generic;

namespace Fennedor.Client
{
    [Route("/password-reset-request", "GET")]
    public class GetPasswordResetRequestsRequest : IReturn<IEnumerable<PasswordResetRequest>>
    {
    }
}

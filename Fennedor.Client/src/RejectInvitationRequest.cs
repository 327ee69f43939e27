/*
 * POSTs an invitation token to reject it and expects no reply body.
 */
using ServiceStack;

namespace Fennedor.Client;

[Route("/organization/invitation-reject", "POST")]
public class RejectInvitationRequest : IReturnVoid
{
    public virtual string Token { get; set; }
}

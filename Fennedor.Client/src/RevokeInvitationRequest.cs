/*
 * DELETEs the invitation of UserAddress in organization Id; only Id fills the path.
 */
using ServiceStack;

namespace Fennedor.Client;

[Route("/organization/{Id}/invitations/revoke", "DELETE")]
public class RevokeInvitationRequest : IReturnVoid
{
    public virtual string Id { get; set; }
    public virtual string UserAddress { get; set; }
}

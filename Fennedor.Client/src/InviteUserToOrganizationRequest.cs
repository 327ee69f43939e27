/*
 * POSTs an invitation for UserAddress to join organization Id and expects no reply body.
 */
using ServiceStack;

namespace Fennedor.Client;

[Route("/organization/{Id}/invitations", "POST")]
public class InviteUserToOrganizationRequest : IReturnVoid
{
    public virtual string Id { get; set; }
    public virtual string UserAddress { get; set; }
}

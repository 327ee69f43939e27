/*
 * Lists the invitations of organization Id, which fills the path placeholder.
 */
using ServiceStack;
using System.Collections.Generic;

namespace Fennedor.Client;

[Route("/organization/{Id}/invitations", "GET")]
public class GetOrgInvitationsRequest : IReturn<List<Invitation>>
{
    public virtual string Id { get; set; }
}

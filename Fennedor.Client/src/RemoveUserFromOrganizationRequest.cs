/*
 * DELETEs member UserAddress from organization Id and expects no reply body.
 */
using ServiceStack;

namespace Fennedor.Client
{
    [Route("/organization/{Id}/members/remove", "DELETE")]
    public class RemoveUserFromOrganizationRequest : IReturnVoid
    {
        public virtual string Id { get; set; }
        public virtual string UserAddress { get; set; }
    }
}

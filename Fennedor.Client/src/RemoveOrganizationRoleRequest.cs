/*
 * DELETEs role Role from member UserAddress of organization Id; only Id fills the path.
 */
using ServiceStack;

namespace Fennedor.Client
{
    [Route("/organization/{Id}/members/roles", "DELETE")]
    public class RemoveOrganizationRoleRequest : IReturnVoid
    {
        public virtual string Id { get; set; }
        public virtual string UserAddress { get; set; }
        public virtual OrganizationRole Role { get; set; }
    }
}

/*
 * POSTs leaving organization Id and expects no reply body.
 */
using ServiceStack;

namespace Fennedor.Client
{
    [Route("/organization/{Id}/leave", "POST")]
    public class LeaveOrganizationRequest : IReturnVoid
    {
        public virtual string Id { get; set; }

    }
}

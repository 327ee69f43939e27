/*
 * Backend DELETE of the commission entry given by EntryId.
 */
using ServiceStack;

namespace Fennedor.Client
{
    [Route("/backend/partners/commission", "DELETE")]
    public class RemoveCommissionEntry : IReturn<EmptyResponse>
    {
        public virtual string EntryId { get; set; }
    }
}

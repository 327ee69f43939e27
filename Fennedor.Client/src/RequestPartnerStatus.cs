/*
 * POSTs a partner-status application with full name, phone number and comment.
 */
using ServiceStack;

namespace Fennedor.Client
{
    [Route("/request-partner-status", "POST")]
    public class RequestPartnerStatus : IReturn<EmptyResponse>
    {
        public virtual string FullName { get; set; }
        public virtual string PhoneNumber { get; set; }
        public virtual string Comment { get; set; }
    }
}

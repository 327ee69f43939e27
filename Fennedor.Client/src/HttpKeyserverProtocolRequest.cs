/*
 * Key lookup at /pks/lookup; Op, Options and Search go as query parameters, and the reply comes
 * back as a raw string.
 */
using ServiceStack;

namespace Fennedor.Client
{
    [Route("/pks/lookup", "GET")]
    public class HttpKeyserverProtocolRequest : IReturn<string>
    {
        public virtual string Op { get; set; }
        public virtual string Options { get; set; }
        public virtual string Search { get; set; }
    }
}

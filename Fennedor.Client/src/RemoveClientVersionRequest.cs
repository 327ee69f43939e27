/*
 * Backend DELETE of the client version info identified by product code and version.
 */
using ServiceStack;

namespace Fennedor.Client
{
    [Route("/backend/clientversioninfo", "DELETE")]
    public class RemoveClientVersionRequest : IReturnVoid
    {
        public virtual string ProductCode { get; set; }
        public virtual string ProductVersion { get; set; }
    }
}

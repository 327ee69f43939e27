/*
 * Catch-all route whose wildcard binds the remaining request path into Path, for any verb.
 */
using ServiceStack;
using ServiceStack.Web;

namespace Fennedor.Client
{
    [Route("/{Path*}")]
    public class FallbackRequest : IReturnVoid
    {
        public virtual string Path { get; set; }
    }
}

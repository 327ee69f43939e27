/*
 * Fetches frontend configuration, typed as object, so callers receive an untyped result.
 */
using System.Security.Cryptography;

using ServiceStack;

namespace Fennedor.Client
{
    [Route("/config/frontend", "GET")]
    public class GetFrontendConfig : IReturn<object>
    {
    }
}

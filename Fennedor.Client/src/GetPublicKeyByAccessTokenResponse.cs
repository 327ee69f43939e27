/*
 * The key and its address for an access token, plus ServiceStack error status.
 */
using ServiceStack;

namespace Fennedor.Client
{
    public class GetPublicKeyByAccessTokenResponse
    {
        public virtual string Key { get; set; }
        public virtual string Address { get; set; }
        public virtual ResponseStatus ResponseStatus { get; set; }
    }
}

using ServiceStack;

namespace Fennedor.Client
{
    /// <summary>
    /// The GET route only reads the token, while the POST on the same path creates one.
    /// </summary>
    [Route("/partner/affiliate/token", "GET")]
    public class GetAffiliateLink : IReturn<GetAffiliateLinkResponse>
    {
    }

    public class GetAffiliateLinkResponse
    {
        public virtual string Token { get; set; }

        public virtual ResponseStatus ResponseStatus { get; set; }
    }

    /// <summary>
    /// Has no fields, so the server picks the partner.
    /// </summary>
    [Route("/partner/affiliate/token", "POST")]
    public class CreateAffiliateToken : IReturn<EmptyResponse>
    {
    }
}

/*
 * Fetches an organization's license. The response adds the current user count and a ResponseStatus
 * to the License fields.
 */
using ServiceStack;

namespace Fennedor.Client
{
    [Route("/organization/{OrgId}/license", "GET")]
    public class GetLicenseRequest : IReturn<GetLicenseResponse>
    {
        public virtual string OrgId { get; set; }
    }

    public class GetLicenseResponse : License
    {
        public virtual int CurrentUserCount { get; set; }

        public virtual ResponseStatus ResponseStatus { get; set; }
    }
}

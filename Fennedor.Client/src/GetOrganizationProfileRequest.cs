/*
 * Fetches the profile of organization OrgId, returned as OrganizationProfile.
 */
using ServiceStack;

namespace Fennedor.Client;

[Route("/organization/{OrgId}/profile", "GET")]
public class GetOrganizationProfileRequest : IReturn<OrganizationProfile>
{
    public virtual string OrgId { get; set; }
}

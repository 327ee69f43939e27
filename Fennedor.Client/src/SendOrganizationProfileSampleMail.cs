/*
 * POSTs a full OrganizationProfile, inherited, to send a sample mail for OrgId.
 */
using ServiceStack;

namespace Fennedor.Client;

[Route("/organization/{OrgId}/profile/send-sample-mail", "POST")]
public class SendOrganizationProfileSampleMail : OrganizationProfile, IReturnVoid
{
    public virtual string OrgId { get; set; }
}

/*
 * Asks by GET for the payment settings of organization Id.
 */
using ServiceStack;

namespace Fennedor.Client;

[Route("/organization/{Id}/payment/info", "GET")]
public class GetOrganizationPaymentInfoRequest : IReturn<GetOrganizationPaymentInfoResponse>
{
    public virtual string Id { get; set; }
}

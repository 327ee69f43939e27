/*
 * Payment state of an organization: whether it can be charged, its auto-renewal flag and its
 * payment type.
 */
namespace Fennedor.Client;

public class GetOrganizationPaymentInfoResponse
{
    public virtual bool ChargePossible { get; set; }
    public virtual bool AutoSubscriptionRenewal { get; set; }
    public virtual PaymentType PaymentType { get; set; }
}

/*
 * POST target for payment notifications; it declares a string reply and carries no fields.
 */
using ServiceStack;

namespace Fennedor.Client;

[Route("/payment/heidelpay/notifications", "POST")]
public class HeidelPayWebhookRequest : IReturn<string>
{
}

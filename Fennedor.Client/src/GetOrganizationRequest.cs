/*
 * Fetches organization Id; the reply carries its name, roles and license.
 */
using ServiceStack;

namespace Fennedor.Client;

[Route("/organization/{Id}", "GET")]
public class GetOrganizationRequest : IReturn<GetOrganizationResponse>
{
    public virtual string Id { get; set; }
}

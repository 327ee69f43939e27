/*
 * GET that searches resellers, sending SearchString as a query parameter.
 */
using ServiceStack;

namespace Fennedor.Client;

[Route("/reseller/find", "GET")]
public class SearchReseller : IReturn<SearchResellerResponse>
{
    public virtual string SearchString { get; set; }
}

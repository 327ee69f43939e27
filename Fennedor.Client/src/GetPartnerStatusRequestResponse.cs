/*
 * Returns PartnerStatusRequest data directly, with ServiceStack error status added.
 */
using ServiceStack;

namespace Fennedor.Client;

public class GetPartnerStatusRequestResponse : PartnerStatusRequest
{
    public virtual ResponseStatus ResponseStatus { get; set; }
}

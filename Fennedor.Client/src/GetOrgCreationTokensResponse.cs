/*
 * A page of OrgCreationToken rows, with ResponseStatus holding any error details.
 */
using ServiceStack;

namespace Fennedor.Client;

public class GetOrgCreationTokensResponse : PagingResponse<OrgCreationToken>
{
    public virtual ResponseStatus ResponseStatus { get; set; }

}

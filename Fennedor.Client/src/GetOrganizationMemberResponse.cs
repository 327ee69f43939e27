/*
 * Returns member data directly, extended with ServiceStack error status.
 */
using ServiceStack;

namespace Fennedor.Client;

public class GetOrganizationMemberResponse : OrganizationMember
{
    public virtual ResponseStatus ResponseStatus { get; set; }

}

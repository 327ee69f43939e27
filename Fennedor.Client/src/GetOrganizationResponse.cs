/*
 * Holds an organization's name, roles and license; the constructor creates Roles, so a fresh
 * instance has an empty list rather than null.
 */
using System.Collections.Generic;

namespace Fennedor.Client;

public class GetOrganizationResponse
{
    public GetOrganizationResponse()
    {
        Roles=new List<string>();
    }

    public virtual string Name { get; set; }
    public virtual List<string> Roles { get; set; }
    public virtual License License { get; set; }
}

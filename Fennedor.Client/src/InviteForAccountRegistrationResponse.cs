/*
 * Lists the recipient addresses that are flagged as existing accounts; it starts as an empty list.
 */
using System.Collections.Generic;

namespace Fennedor.Client;

public class InviteForAccountRegistrationResponse
{
    public InviteForAccountRegistrationResponse()
    {
        ExistingAccounts=new List<string>();
    }

    public virtual List<string> ExistingAccounts { get; set; }
}

/*
 * POSTs registration invitations for a list of recipients, with sender name and notes.
 */
using ServiceStack;
using System.Collections.Generic;

namespace Fennedor.Client;

[Route("/registration/invite", "POST")]
public class InviteForAccountRegistrationRequest : IReturn<InviteForAccountRegistrationResponse>
{
    /// <summary>
    /// RecipientAddresses starts empty, so recipients can be added without a null check.
    /// </summary>
    public InviteForAccountRegistrationRequest()
    {
        RecipientAddresses=new List<string>();
    }
    public virtual string SenderName { get; set; }
    public virtual List<string> RecipientAddresses { get; set; }
    public virtual string Notes { get; set; }
}

/*
 * Partner contracts. They page through a partner's commission entries, create a commission entry
 * for an order and a beneficiary, and issue or delete organization creation tokens. Issuing a
 * token sends an organization name, a billing address and a mail recipient, and returns the new
 * TokenId.
 */
using ServiceStack;

namespace Fennedor.Client
{

    /// <summary>
    /// No verb is given, so any HTTP method reaches this route; PartnerId comes from the path.
    /// </summary>
    [Route("/partner/{PartnerId}/commission-entries")]
    public class GetCommissionEntries
    : PagingRequest, IReturn<GetCommissionEntriesResponse>
    {
        public virtual string PartnerId { get; set; }
    }

    public class GetCommissionEntriesResponse
    : PagingResponse<CommissionEntry>
    {
        public virtual ResponseStatus ResponseStatus { get; set; }
    }

    [Route("/backend/partners/commission", "POST")]
    public class CreateCommissionEntry
    : IReturn<EmptyResponse>
    {
        public virtual string OrderId { get; set; }

        public virtual string BeneficiaryId { get; set; }
    }

    #region Organization creation tokens

    [Route("/partner/org-creation", "POST")]
    public class CreateOrgCreationToken
    : IReturn<CreateOrgCreationTokenResponse>
    {
        public virtual string OrganizationName { get; set; }

        public virtual BillingAddress BillingAddress { get; set; }

        public virtual string MailRecipient { get; set; }
    }

    public class CreateOrgCreationTokenResponse
    {
        public virtual string TokenId { get; set; }

        public virtual ResponseStatus ResponseStatus { get; set; }
    }

    /// <summary>
    /// PartnerId and TokenId both come from the path, so this DELETE needs no query string or body.
    /// </summary>
    [Route("/partner/{PartnerId}/org-creation/{TokenId}", "DELETE")]
    public class DeleteOrgCreationToken : IReturn<EmptyResponse>
    {
        public virtual string PartnerId { get; set; }

        public virtual string TokenId { get; set; }
    }

    #endregion // Organization creation tokens
}

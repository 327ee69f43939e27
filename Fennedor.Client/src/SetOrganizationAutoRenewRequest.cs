using ServiceStack;

namespace Fennedor.Client
{
    /// <summary>
    /// POST to the path holding the organization id.
    /// </summary>
    [Route("/organization/{Id}/auto-renewal", "POST")]
    public class SetOrganizationAutoRenewRequest : IReturnVoid
    {
        /// <summary>
        /// ID of the organization
        /// </summary>
        public virtual string Id { get; set; }

        /// <summary>
        /// The new setting for auto renewal
        /// </summary>
        public virtual bool EnableAutoRenewal { get; set; }
    }
}

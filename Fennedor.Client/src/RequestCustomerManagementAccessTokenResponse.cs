using ServiceStack;

namespace Fennedor.Client
{
    /// <summary>
    /// Inherits EmptyResponse and adds a token to it.
    /// </summary>
    public class RequestCustomerManagementAccessTokenResponse : EmptyResponse
    {
        /// <summary>
        /// The JWT access token used for the customer management website.
        /// </summary>
        public virtual string Token { get; set; }
    }
}

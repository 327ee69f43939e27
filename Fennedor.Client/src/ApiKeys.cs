/*
 * ApiKey holds only the first digits, a reference id and a note. CreateApiKeyResponse extends it
 * with FullKey and a ResponseStatus, and DeleteApiKey addresses a key by ReferenceId.
 */
using ServiceStack;

namespace Fennedor.Client
{
    public class ApiKey
    {
        public virtual string FirstDigits { get; set; }

        public virtual string ReferenceId { get; set; }

        public virtual string Note { get; set; }
    }

    [Route("/account/apikey", "POST")]
    public class CreateApiKey : IReturn<CreateApiKeyResponse>
    {
        public virtual string Type { get; set; }

        public virtual string Notes { get; set; }
    }

    public class CreateApiKeyResponse : ApiKey
    {
        /// <summary>
        /// This is the only shown type with the whole key; ApiKey itself carries just the leading
        /// digits.
        /// </summary>
        public virtual string FullKey { get; set; }

        public virtual ResponseStatus ResponseStatus { get; set; }
    }

    [Route("/account/apikey", "DELETE")]
    public class DeleteApiKey : IReturn<EmptyResponse>
    {
        public virtual string ReferenceId { get; set; }
    }
}

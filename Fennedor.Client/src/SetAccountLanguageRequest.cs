/*
 * POSTs the language to set for the account.
 */
using ServiceStack;

namespace Fennedor.Client
{
    [Route("/account/language", "POST")]
    public class SetAccountLanguageRequest : IReturnVoid
    {
        public virtual string Language { get; set; }
    }
}

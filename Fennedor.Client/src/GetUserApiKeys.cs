/*
 * Lists the current account's API keys as a List of ApiKey.
 */
using ServiceStack;
using System.Collections.Generic;

namespace Fennedor.Client
{
    [Route("/account/apikey", "GET")]
    public class GetUserApiKeys : IReturn<List<ApiKey>>
    {
    }
}

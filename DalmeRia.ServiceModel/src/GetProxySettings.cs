/*
 * GET request returning the current HttpProxySettings; SetProxySettings posts to the same path.
 */
using ServiceStack;

namespace DalmeRia.ServiceModel
{
    [Route("/v1/settings/proxy", Verbs = "GET", Notes = "\r\nGet proxy settings\r\n")]
    [Tag("service")]
    public class GetProxySettings : IReturn<HttpProxySettings>, IGet
    {
    }
}

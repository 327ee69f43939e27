/*
 * Posts HttpProxySettings fields to store them; GetProxySettings reads the same path.
 */
using ServiceStack;

namespace DalmeRia.ServiceModel
{
    [Route("/v1/settings/proxy", Verbs = "POST", Notes = "\r\nSet proxy settings\r\n")]
    [Tag("service")]
    public class SetProxySettings : HttpProxySettings, IReturnVoid, IPost
    {
    }
}

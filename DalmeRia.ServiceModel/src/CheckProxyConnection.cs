/*
 * Request DTO posted to test a connection using the proxy fields inherited from HttpProxySettings;
 * it returns no body.
 */
using ServiceStack;

namespace DalmeRia.ServiceModel
{
    [Route("/v1/settings/check-proxy-connection", Verbs = "POST", Notes = "\r\nTest connection to FENNEDOR services with the provided proxy settings\r\n")]
    [Tag("service")]
    public class CheckProxyConnection : HttpProxySettings, IReturnVoid, IPost
    {

    }

}

/*
 * A GET with no body and no response that asks the service to report the Ready state.
 */
using ServiceStack;

namespace DalmeRia.ServiceModel
{
    [Route("/v1/status/ready", Verbs = "GET", Notes = "\r\nSet the service status to ready. This should be called after all accounts were authenticated.\r\n")]
    [Tag("service")]
    public class SetServiceStatusReady : IReturnVoid, IGet
    {

    }

}

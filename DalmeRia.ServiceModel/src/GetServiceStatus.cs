using System;
using ServiceStack;

namespace DalmeRia.ServiceModel
{
    [Route("/v1/status", Verbs = "GET", Notes = "\r\nGets the service status\r\n")]
    [Tag("service")]
    public class GetServiceStatus : IReturn<GetServiceStatusResult>, IGet
    {

    }

    public class GetServiceStatusResult
    {
        public string ServiceName { get; set; }
        public string Version { get; set; }
        public ServiceState State { get; set; }
    }

    /// <summary>
    /// Unknown is the first member and so the default when nothing is set.
    /// </summary>
    public enum ServiceState
    {
        Unknown,
        Starting,
        Ready,
        Stopping,
        Terminated
    }

}

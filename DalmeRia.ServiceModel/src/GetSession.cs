/*
 * GET request for the SessionInfo of one username passed as Username.
 */
using ServiceStack;

namespace DalmeRia.ServiceModel
{
    [Route("/v1/session", "GET")]
    [Tag("sessions")]
    public class GetSession : IReturn<SessionInfo>
    {
        public string Username { get; set; }
    }
}

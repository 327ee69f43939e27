/*
 * Posts credentials plus an AuthCode and returns the resulting SessionInfo for that user.
 */
using ServiceStack;

namespace DalmeRia.ServiceModel
{
    [Route("/v1/sessions/authenticate", "POST")]
    [Tag("sessions")]
    public class UserAuthenticate : IReturn<SessionInfo>
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string AuthCode { get; set; }

    }
}

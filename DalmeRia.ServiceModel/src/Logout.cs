/*
 * POST request ending the session of the given username, returning nothing.
 */
using ServiceStack;

namespace DalmeRia.ServiceModel
{
    [Route("/v1/sessions/logout", "POST")]
    [Tag("sessions")]
    public class Logout : IReturnVoid
    {
        public string Username { get; set; }
    }
}

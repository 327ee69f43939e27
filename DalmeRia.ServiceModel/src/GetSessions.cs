/*
 * GET request returning a list of SessionInfo entries, taking no parameters.
 */
using System.Collections.Generic;
using ServiceStack;

namespace DalmeRia.ServiceModel
{
    [Route("/v1/sessions", "GET")]
    [Tag("sessions")]
    public class GetSessions : IReturn<List<SessionInfo>>
    {
    }
}

/*
 * Session id, username and authentication flag returned by session requests.
 */
using ServiceStack;

namespace DalmeRia.ServiceModel
{
    public class SessionInfo
    {
        public long Id { get; set; }
        public string Username { get; set; }
        public bool IsAuthenticated { get; set; }
    }
}

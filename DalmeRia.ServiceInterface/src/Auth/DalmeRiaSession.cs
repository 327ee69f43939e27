/*
 * Session type for this service; it adds nothing to AuthUserSession.
 */
using ServiceStack;
using ServiceStack.Auth;

namespace DalmeRia.ServiceInterface.Auth;

public class DalmeRiaSession : AuthUserSession
{
}

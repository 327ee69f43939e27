/*
 * As a List subclass, the reply is a plain array of role strings.
 */
using System.Collections.Generic;

namespace Fennedor.Client
{
    public class ListBackendRolesResponse : List<string>
    {
    }
}

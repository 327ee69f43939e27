// Stand-in for the ServiceStack.Interfaces attributes that the request DTOs carry: only the members
// that this project's files set. Written from those callers; not ServiceStack's own code.
using System;

namespace ServiceStack
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class RouteAttribute : Attribute
    {
        public RouteAttribute(string path) : this(path, null) { }

        public RouteAttribute(string path, string verbs)
        {
            Path = path;
            Verbs = verbs;
        }

        public string Path { get; }

        /// <summary>Comma separated HTTP verbs; null or empty allows every verb.</summary>
        public string Verbs { get; set; }

        public string Notes { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class TagAttribute : Attribute
    {
        public TagAttribute(string name)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class ApiMemberAttribute : Attribute
    {
        public bool IsRequired { get; set; }

        public string Description { get; set; }
    }

    /// <summary>
    /// On a service method, a service class or a request DTO: the request needs a signed-in session
    /// (an API key as "Authorization: Bearer", or the session cookie from /auth/credentials), else 401.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true)]
    public class AuthenticateAttribute : Attribute
    {
    }
}

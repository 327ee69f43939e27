// Stand-in for ServiceStack's routing, written from this project's callers (the [Route] attributes of
// the request DTOs and the Any/Get/Post/Put/Delete methods of the services): not ServiceStack's own
// code. Used by the host to match requests and by the client to build URLs.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ServiceStack
{
    /// <summary>
    /// One [Route] path: literal segments (matched case-insensitively), "{Name}" segments and an
    /// optional last "{Name*}" segment that takes the rest of the path.
    /// </summary>
    internal sealed class RoutePattern
    {
        private readonly string[] segments;
        private readonly string[] variableNames;

        private RoutePattern(Type requestType, string path, string verbs)
        {
            RequestType = requestType;
            Path = path;
            segments = SplitPath(path);
            variableNames = new string[segments.Length];
            for (var i = 0; i < segments.Length; i++)
            {
                var segment = segments[i];
                if (segment.Length > 2 && segment[0] == '{' && segment[segment.Length - 1] == '}')
                {
                    var name = segment.Substring(1, segment.Length - 2);
                    if (name.EndsWith("*", StringComparison.Ordinal))
                    {
                        if (i != segments.Length - 1)
                        {
                            throw new ArgumentException($"Route '{path}' of {requestType.Name}: only the last segment can be a '*' placeholder.");
                        }

                        name = name.TrimEnd('*');
                        HasWildcard = true;
                    }

                    variableNames[i] = name;
                }
            }

            Verbs = string.IsNullOrWhiteSpace(verbs)
                ? null
                : verbs.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(v => v.ToUpperInvariant()).ToArray();
            LiteralCount = variableNames.Count(v => v == null);
        }

        public Type RequestType { get; }

        public string Path { get; }

        /// <summary>The verbs allowed, upper case; null allows every verb.</summary>
        public string[] Verbs { get; }

        public bool HasWildcard { get; }

        public int LiteralCount { get; }

        public IEnumerable<string> VariableNames => variableNames.Where(v => v != null);

        public static RoutePattern Parse(Type requestType, RouteAttribute route) =>
            new RoutePattern(requestType, route.Path ?? "/", route.Verbs);

        public static IReadOnlyList<RoutePattern> ForType(Type requestType) =>
            requestType.GetCustomAttributes<RouteAttribute>(true).Select(r => Parse(requestType, r)).ToList();

        public static string[] SplitPath(string path) =>
            (path ?? string.Empty).Split('/', StringSplitOptions.RemoveEmptyEntries);

        public bool AllowsVerb(string verb) =>
            Verbs == null || Verbs.Contains(verb, StringComparer.OrdinalIgnoreCase);

        /// <summary>Matches the request path's segments; the placeholder values come back by name.</summary>
        public bool TryMatch(string[] pathSegments, out Dictionary<string, string> values)
        {
            values = null;
            var fixedCount = HasWildcard ? segments.Length - 1 : segments.Length;
            if (pathSegments.Length < fixedCount || (!HasWildcard && pathSegments.Length != fixedCount))
            {
                return false;
            }

            var found = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (var i = 0; i < fixedCount; i++)
            {
                if (variableNames[i] != null)
                {
                    found[variableNames[i]] = pathSegments[i];
                }
                else if (!string.Equals(segments[i], pathSegments[i], StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
            }

            if (HasWildcard)
            {
                found[variableNames[segments.Length - 1]] = string.Join("/", pathSegments.Skip(fixedCount));
            }

            values = found;
            return true;
        }

        /// <summary>The path with each placeholder replaced by its (escaped) value.</summary>
        public string Format(Func<string, string> valueOf)
        {
            var parts = new List<string>();
            for (var i = 0; i < segments.Length; i++)
            {
                var name = variableNames[i];
                if (name == null)
                {
                    parts.Add(segments[i]);
                }
                else if (HasWildcard && i == segments.Length - 1)
                {
                    parts.AddRange(SplitPath(valueOf(name)).Select(Uri.EscapeDataString));
                }
                else
                {
                    parts.Add(Uri.EscapeDataString(valueOf(name)));
                }
            }

            return "/" + string.Join("/", parts);
        }
    }

    /// <summary>The public instance properties of a DTO by name, case-insensitive; a hiding property wins.</summary>
    internal static class DtoProperties
    {
        private static readonly ConcurrentDictionary<Type, Dictionary<string, PropertyInfo>> Cache =
            new ConcurrentDictionary<Type, Dictionary<string, PropertyInfo>>();

        public static Dictionary<string, PropertyInfo> Get(Type type) => Cache.GetOrAdd(type, Load);

        private static Dictionary<string, PropertyInfo> Load(Type type)
        {
            var map = new Dictionary<string, PropertyInfo>(StringComparer.OrdinalIgnoreCase);
            foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.GetIndexParameters().Length > 0 || property.GetMethod == null)
                {
                    continue;
                }

                if (!map.TryGetValue(property.Name, out var known) || known.DeclaringType.IsAssignableFrom(property.DeclaringType))
                {
                    map[property.Name] = property;
                }
            }

            return map;
        }
    }

    /// <summary>A request DTO type and the service method that serves it, per verb.</summary>
    internal sealed class ServiceOperation
    {
        private readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);

        public ServiceOperation(Type requestType, Type serviceType)
        {
            RequestType = requestType;
            ServiceType = serviceType;
        }

        public Type RequestType { get; }

        public Type ServiceType { get; private set; }

        public void Add(Type serviceType, string verb, MethodInfo method)
        {
            if (serviceType != ServiceType)
            {
                if (serviceType.IsSubclassOf(ServiceType))
                {
                    // A derived service inherits the methods: the most derived one serves the DTO.
                    ServiceType = serviceType;
                }
                else if (ServiceType.IsSubclassOf(serviceType))
                {
                    return;
                }
                else
                {
                    throw new InvalidOperationException($"{RequestType.Name} is served by both {ServiceType.Name} and {serviceType.Name}.");
                }
            }

            methods[verb] = method;
        }

        /// <summary>The method named after the verb, else Any; null when there is neither.</summary>
        public MethodInfo GetMethod(string verb) =>
            methods.TryGetValue(verb, out var method) ? method : methods.TryGetValue("ANY", out method) ? method : null;

        public bool RequiresAuthentication(MethodInfo method) =>
            method.IsDefined(typeof(AuthenticateAttribute), true)
            || ServiceType.IsDefined(typeof(AuthenticateAttribute), true)
            || RequestType.IsDefined(typeof(AuthenticateAttribute), true);
    }

    internal sealed class RouteMatch
    {
        public RouteMatch(ServiceOperation operation, MethodInfo method, Dictionary<string, string> values)
        {
            Operation = operation;
            Method = method;
            Values = values;
        }

        public ServiceOperation Operation { get; }

        public MethodInfo Method { get; }

        public Dictionary<string, string> Values { get; }
    }

    /// <summary>The routes of every request DTO that a service method takes.</summary>
    internal sealed class ServiceRoutes
    {
        private static readonly string[] ServiceVerbs = { "Any", "Get", "Post", "Put", "Delete", "Patch" };

        private readonly List<RoutePattern> routes;
        private readonly Dictionary<Type, ServiceOperation> operations;

        private ServiceRoutes(List<RoutePattern> routes, Dictionary<Type, ServiceOperation> operations)
        {
            this.routes = routes;
            this.operations = operations;
        }

        /// <summary>
        /// Besides its [Route] paths, each DTO gets only the predefined /json/reply/{Name} path in
        /// this stub; ServiceStack also serves /json/oneway/{Name} and predefined paths for its
        /// other formats.
        /// </summary>
        public static ServiceRoutes Build(IEnumerable<Type> types)
        {
            var operations = new Dictionary<Type, ServiceOperation>();
            foreach (var serviceType in types.Distinct())
            {
                // Only concrete classes that derive from Service are scanned here; ServiceStack
                // also registers services that implement IService without deriving from Service.
                if (!serviceType.IsClass || serviceType.IsAbstract || serviceType.IsGenericTypeDefinition || !typeof(Service).IsAssignableFrom(serviceType))
                {
                    continue;
                }

                foreach (var method in serviceType.GetMethods(BindingFlags.Public | BindingFlags.Instance))
                {
                    // Only methods named exactly Any, Get, Post, Put, Delete or Patch, with one
                    // parameter, become operations in this stub; ServiceStack also maps service
                    // methods named after other verbs, such as Options and Head.
                    var verb = ServiceVerbs.FirstOrDefault(v => v == method.Name);
                    var parameters = method.GetParameters();
                    if (verb == null || parameters.Length != 1 || method.IsGenericMethodDefinition)
                    {
                        continue;
                    }

                    var requestType = parameters[0].ParameterType;
                    if (!requestType.IsClass || requestType == typeof(string))
                    {
                        continue;
                    }

                    if (!operations.TryGetValue(requestType, out var operation))
                    {
                        operations[requestType] = operation = new ServiceOperation(requestType, serviceType);
                    }

                    operation.Add(serviceType, verb.ToUpperInvariant(), method);
                }
            }

            // Each DTO also answers on its predefined route. The most specific route first: more literal
            // segments, no '*', a named verb.
            var routes = operations.Keys
                .SelectMany(t => RoutePattern.ForType(t).Append(RoutePattern.Parse(t, new RouteAttribute(ClientRoute.PredefinedPath(t)))))
                .OrderByDescending(r => r.LiteralCount)
                .ThenBy(r => r.HasWildcard)
                .ThenByDescending(r => RoutePattern.SplitPath(r.Path).Length)
                .ThenBy(r => r.Verbs == null)
                .ToList();

            return new ServiceRoutes(routes, operations);
        }

        /// <summary>The route and service method for the request, or null when none serves it.</summary>
        public RouteMatch Match(string verb, string path)
        {
            verb = verb.ToUpperInvariant();
            var segments = RoutePattern.SplitPath(path);
            foreach (var route in routes)
            {
                if (!route.AllowsVerb(verb) || !route.TryMatch(segments, out var values))
                {
                    continue;
                }

                var operation = operations[route.RequestType];
                var method = operation.GetMethod(verb);
                if (method != null)
                {
                    return new RouteMatch(operation, method, values);
                }
            }

            return null;
        }
    }
}

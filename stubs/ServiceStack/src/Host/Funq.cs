// Stand-in for ServiceStack's Funq container, written from this project's callers (AppHost.Configure
// takes one): not ServiceStack's own code. It answers from instances registered on it, then from the
// ASP.NET Core services of the application.
using System;
using System.Collections.Concurrent;

namespace Funq
{
    public class Container
    {
        private readonly ConcurrentDictionary<Type, object> instances = new ConcurrentDictionary<Type, object>();
        private readonly IServiceProvider services;

        public Container(IServiceProvider services)
        {
            this.services = services;
        }

        /// <summary>Registers a singleton that Resolve and the services' property injection hand out.</summary>
        public void Register<T>(T instance)
        {
            instances[typeof(T)] = instance;
        }

        public T Resolve<T>()
        {
            var value = TryResolve(typeof(T));
            if (value == null)
            {
                throw new InvalidOperationException($"No service of type '{typeof(T).FullName}' is registered.");
            }

            return (T)value;
        }

        public T TryResolve<T>()
        {
            return (T)TryResolve(typeof(T));
        }

        public object TryResolve(Type type)
        {
            return TryResolve(type, services);
        }

        /// <summary>Looks in this container, then in the given (for example the request's) services.</summary>
        internal object TryResolve(Type type, IServiceProvider scopedServices)
        {
            if (instances.TryGetValue(type, out var instance))
            {
                return instance;
            }

            return (scopedServices ?? services)?.GetService(type);
        }
    }
}

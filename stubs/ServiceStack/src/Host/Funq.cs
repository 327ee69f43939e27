// Stand-in for ServiceStack's Funq container, written from this project's callers (AppHost.Configure
// takes one): not ServiceStack's own code. It answers from the ASP.NET Core services of the application.
using System;

namespace Funq
{
    public class Container
    {
        private readonly IServiceProvider services;

        public Container(IServiceProvider services)
        {
            this.services = services;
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

        /// <summary>Looks in the given (for example the request's) services, else in the application's.</summary>
        internal object TryResolve(Type type, IServiceProvider scopedServices = null) =>
            (scopedServices ?? services)?.GetService(type);
    }
}

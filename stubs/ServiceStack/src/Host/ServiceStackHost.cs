// Stand-in for ServiceStack's app host, written from this project's callers (AppHost, the
// IConfigureAppHost modules, UseServiceStack): not ServiceStack's own code. The host finds the
// services, runs the configuration and adds one ASP.NET Core middleware that serves their routes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using ServiceStack.Configuration;
using ServiceStack.Web;

namespace ServiceStack
{
    /// <summary>Turns an exception thrown by a service into the answer to write (null: next handler).</summary>
    public delegate object HandleServiceExceptionDelegate(IRequest httpReq, object request, Exception ex);

    /// <summary>Answers an exception raised outside a service (binding the request, writing the answer).</summary>
    public delegate void HandleUncaughtExceptionDelegate(IRequest httpReq, IResponse httpRes, string operationName, Exception ex);

    public interface IPlugin
    {
        void Register(IAppHost appHost);
    }

    public interface IAppHost
    {
        List<IPlugin> Plugins { get; }

        /// <summary>A registered service; throws when there is none.</summary>
        T Resolve<T>();

        /// <summary>The ASP.NET Core application services.</summary>
        IServiceProvider GetApplicationServices();
    }

    /// <summary>
    /// Configuration run by the host after Configure(container): every such type in the app host's
    /// assembly is created with its parameterless constructor and called once.
    /// </summary>
    public interface IConfigureAppHost
    {
        void Configure(IAppHost appHost);
    }

    public abstract class ServiceStackHost : IAppHost
    {
        private static readonly List<ServiceStackHost> RunningHosts = new List<ServiceStackHost>();

        private readonly Assembly[] serviceAssemblies;
        private readonly List<Type> extraServiceTypes = new List<Type>();
        private IServiceProvider applicationServices;

        protected ServiceStackHost(string serviceName, params Assembly[] assembliesWithServices)
        {
            serviceAssemblies = assembliesWithServices ?? Array.Empty<Assembly>();
        }

        /// <summary>True while a host initialised by UseServiceStack runs in this process.</summary>
        public static bool HasInit
        {
            get
            {
                lock (RunningHosts)
                {
                    return RunningHosts.Count > 0;
                }
            }
        }

        public NetCoreAppSettings AppSettings { get; set; }

        public HostConfig Config { get; private set; } = new HostConfig();

        public Funq.Container Container { get; private set; }

        public List<IPlugin> Plugins { get; } = new List<IPlugin>();

        public List<HandleServiceExceptionDelegate> ServiceExceptionHandlers { get; } = new List<HandleServiceExceptionDelegate>();

        public List<HandleUncaughtExceptionDelegate> UncaughtExceptionHandlers { get; } = new List<HandleUncaughtExceptionDelegate>();

        internal ServiceRoutes Routes { get; private set; }

        /// <summary>Runs first at initialisation, with the application services available.</summary>
        public abstract void Configure(Funq.Container container);

        public virtual void SetConfig(HostConfig config)
        {
            Config = config ?? throw new ArgumentNullException(nameof(config));
        }

        public T Resolve<T>() => ContainerOrThrow().Resolve<T>();

        public IServiceProvider GetApplicationServices() =>
            applicationServices ?? throw new InvalidOperationException("The app host has not been initialised by UseServiceStack yet.");

        /// <summary>Adds a Service subclass (outside the host's service assemblies) with its routes.</summary>
        internal void RegisterService(Type serviceType) => extraServiceTypes.Add(serviceType);

        /// <summary>Configure(container), the IConfigureAppHost types, the plugins, then the route table.</summary>
        internal void Init(IServiceProvider services)
        {
            applicationServices = services ?? throw new ArgumentNullException(nameof(services));
            Container = new Funq.Container(services);

            lock (RunningHosts)
            {
                RunningHosts.Add(this);
            }

            // A stopped application no longer counts as an initialised host, so the next one in the
            // same process (tests build several) initialises again.
            services.GetService<IHostApplicationLifetime>()?.ApplicationStopped.Register(Stop);

            Configure(Container);

            foreach (var configureType in FindConfigureAppHostTypes())
            {
                var configure = (IConfigureAppHost)Activator.CreateInstance(configureType);
                configure.Configure(this);
            }

            foreach (var plugin in Plugins.ToList())
            {
                plugin.Register(this);
            }

            Routes = ServiceRoutes.Build(
                serviceAssemblies.SelectMany(GetLoadableTypes).Concat(extraServiceTypes));
        }

        internal void Stop()
        {
            lock (RunningHosts)
            {
                RunningHosts.Remove(this);
            }
        }

        private Funq.Container ContainerOrThrow() =>
            Container ?? throw new InvalidOperationException("The app host has not been initialised by UseServiceStack yet.");

        private IEnumerable<Type> FindConfigureAppHostTypes()
        {
            return GetLoadableTypes(GetType().Assembly)
                .Where(t => t.IsClass && !t.IsAbstract && typeof(IConfigureAppHost).IsAssignableFrom(t))
                .Where(t => t.GetConstructor(Type.EmptyTypes) != null)
                .OrderBy(t => t.FullName, StringComparer.Ordinal);
        }

        private static IEnumerable<Type> GetLoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }
    }

    public abstract class AppHostBase : ServiceStackHost
    {
        protected AppHostBase(string serviceName, params Assembly[] assembliesWithServices)
            : base(serviceName, assembliesWithServices)
        {
        }
    }

    public static class ServiceStackApplicationBuilderExtensions
    {
        /// <summary>
        /// Initialises the app host with the application's services and adds its middleware: a request
        /// that matches a service route is served, any other goes on to the next middleware.
        /// </summary>
        public static IApplicationBuilder UseServiceStack(this IApplicationBuilder app, AppHostBase appHost)
        {
            appHost.Init(app.ApplicationServices);
            var handler = new ServiceRequestHandler(appHost);
            app.Use(next => context => handler.HandleAsync(context, next));
            return app;
        }
    }
}

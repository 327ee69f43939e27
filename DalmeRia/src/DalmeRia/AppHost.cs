/*
 * Hooks into ASP.NET Core start-up through the assembly-level HostingStartup attribute, so
 * Configure(IWebHostBuilder) hands ConfigureServices and AppHostStartUp to the builder.
 * AppHostStartUp orders the pipeline so that each stage sees only what earlier stages pass on: the
 * api-prefix rewrite, routing, the SignalR hub, request logging, ServiceStack, then a 404
 * fallback. ServiceStack initialises a second AppHost built there and calls its
 * Configure(Container) override, which sets serialisation, host options and the error handlers.
 */
using DalmeRia.ServiceInterface.Controller;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Rewrite;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Solterix.Logging;
using Serilog;
using ServiceStack;
using ServiceStack.Configuration;
using ServiceStack.NativeTypes.TypeScript;
using ServiceStack.Text;
using ServiceStack.Web;
using System;
using System.Reflection;
using System.Threading.Tasks;
using ILogger = Microsoft.Extensions.Logging.ILogger;

[assembly: HostingStartup(typeof(DalmeRia.AppHost))]
namespace DalmeRia
{
    public class AppHost : AppHostBase, IHostingStartup
  {
    private static readonly ILogger _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// ServiceStack scans the assembly holding PublicKeyManagementService for services.
    /// </summary>
    public AppHost()
      : base("DalmeRia", typeof(PublicKeyManagementService).Assembly)
    {
    }

    public void Configure(IWebHostBuilder builder) => builder
      .ConfigureServices(this.ConfigureServices)
      .Configure(this.AppHostStartUp);

    private void ConfigureServices(IServiceCollection services)
    {
      _log.LogDebug("Configure service {ClassName} ...", this.GetType().Name);

      // AppHost specific service config.

      _log.LogDebug("Configure service {ClassName} done", this.GetType().Name);
    }

    private void AppHostStartUp(WebHostBuilderContext context, IApplicationBuilder app)
    {
      _log.LogDebug("App host start up {ClassName} ...", this.GetType().Name);

      // Strip the api prefix from request paths.
      var rewriteOptions = new RewriteOptions();
      // The pattern is matched against the path without its leading slash, so "/api/keys/1"
      // becomes "/keys/1". The true argument stops later rewrite rules once this one matches.
      rewriteOptions.AddRewrite("^api/(.*)$", "$1", true);
      // This has to come before routing and ServiceStack so that both see only the stripped path.
      app.UseRewriter(rewriteOptions);

      // Enable endpoint routing
      app.UseRouting();

      // Register user endpoints.
      app.UseEndpoints(endpoints =>
      {
        endpoints.MapHub<Solterix.SignalR.MessagingHub>("/hub");
      });

      // Requests matched by the hub endpoint end inside UseEndpoints and never reach this logging
      // middleware.
      app.UseSerilogRequestLogging();

      // UseServiceStack runs only while no ServiceStack host has been initialised in the process.
      if (!ServiceStackHost.HasInit)
      {
        var appHost = new AppHost
        {
          AppSettings = new NetCoreAppSettings(context.Configuration),
        };
        app.UseServiceStack(appHost);
      }

      // Configure request/response pipeline.
      app.Run(httpContext =>
      {
        // Anything ServiceStack passes on ends here as a 404 with an empty body.
        httpContext.Response.StatusCode = 404;

        return Task.CompletedTask;
      });

      _log.LogDebug("App host start up {ClassName} done", this.GetType().Name);
    }

    public override void Configure(Funq.Container container)
    {
      var configuration = Resolve<IConfiguration>();
      // A missing "Development" key counts as false, which removes the Metadata feature below
      // while leaving every other feature enabled.
      var development = configuration.GetValue("Development", false);

      JsConfig.DateHandler = DateHandler.ISO8601;
      JsConfig.TimeSpanHandler = TimeSpanHandler.StandardFormat;
      JsConfig.ExcludeTypeInfo = false;

      // Return type is useless because it is not used for content type definition
      TypeScriptGenerator.ReturnTypeAliases[typeof(byte[]).Name] = "Uint8Array";

      var config = new HostConfig
      {
        DefaultContentType = MimeTypes.Json,
        DefaultRedirectPath = "/index.html",
        WriteErrorsToResponse = true,
        UseSameSiteCookies = true,
        UseCamelCase = true,
        EnableFeatures = development ? Feature.All : Feature.All.Remove(Feature.Metadata)
      };

      SetConfig(config);

      // Service handlers get exceptions thrown inside services, and the uncaught handlers get
      // failures elsewhere in the request.
      ServiceExceptionHandlers.Add(HandleServiceError);
      UncaughtExceptionHandlers.Add(HandleError);
    }

    private static void HandleError(IRequest httpReq, IResponse httpRes, string operationName, Exception exception)
    {
      var reference = Guid.NewGuid();
      var typeName = exception.GetType().Name;
      var message = exception.Message;

      _log.LogError(exception, $"Error: {typeName}: {message}; Operation:{operationName}; Id:{reference}");

      string errorText;

      // A bad-request exception keeps its own status code and bare message. Everything else
      // becomes a 500 whose body names the exception type, the message and the operation, but not
      // the logged reference id.
      if (exception is Microsoft.AspNetCore.Http.BadHttpRequestException e)
      {
        httpRes.StatusCode = e.StatusCode;
        errorText = e.Message;
      }
      else
      {
        httpRes.StatusCode = 500;
        errorText = $"Error: {exception.GetType().Name}: {exception.Message}; Operation:{operationName}";
      }

      // The handler signature is synchronous, so the write is waited on.
      httpRes.WriteAsync(errorText).Wait();
    }

    private static object HandleServiceError(IRequest httpReq, object request, Exception exception)
    {
      var reference = Guid.NewGuid();
      var typeName = exception.GetType().Name;
      var message = exception.Message;

      _log.LogError(exception, $"Service Error: {typeName}: {message}; Id:{reference}", exception);

      // As in HandleError, the reference id goes only into the log. The client gets ServiceStack's
      // standard error response built from the exception.
      return request.CreateErrorResponse(exception);
    }
  }
}

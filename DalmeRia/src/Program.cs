using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Solterix.NetCore;
using Serilog;
using System;

internal class Program
{
  static int Main(string[] args)
  {
    // Started before the host exists so failures during building and configuration are still
    // logged.
    AppBootstrap.CreateBootstrapLogger();

    try
    {
      AppBootstrap.ApplyServicestackLicense();

      // Change work directory to executable directory (this is required to run the process by a system-service).
      AppService.ChangeWorkingDirectory(AppService.BinPath);

      // The working directory is changed first, so relative paths resolved during building see the
      // executable directory.
      var builder = WebApplication.CreateBuilder(new WebApplicationOptions
      {
        Args = args,
        ContentRootPath = null, // This is required for system service application, do not remove!
      });

      // Serilog reads its sinks and levels from the final configuration; ServiceName is empty when
      // App:ServiceName is not set.
      builder.Host.UseSerilog((context, loggerConfiguration) =>
      {
        var serviceName = context.Configuration.GetValue("App:ServiceName", "");
        loggerConfiguration
          .ReadFrom.Configuration(context.Configuration)
          .Enrich.WithProperty("ServiceName", serviceName)
          .Enrich.FromLogContext()
          .Enrich.WithThreadId();
      });

      var app = builder.Build();

      Log.Debug("Configure services done");

      app.Run();
      Log.Debug("Application terminated normally");

      return 0;
    }
    catch (Exception ex)
    {
      // Any startup or runtime exception ends here and gives exit code 1; a normal shutdown
      // returns 0.
      Log.Fatal(ex, "Application terminated unexpectedly");

      return 1;
    }
    finally
    {
      // Flushes buffered log events on every exit path.
      Log.CloseAndFlush();
    }
  }
}

// Stand-in for ServiceStack's app settings, written from this project's callers (AppHost sets
// AppSettings = new NetCoreAppSettings(configuration)): not ServiceStack's own code.
using Microsoft.Extensions.Configuration;

namespace ServiceStack.Configuration
{
    /// <summary>App settings from the ASP.NET Core configuration; nothing here reads them.</summary>
    public class NetCoreAppSettings
    {
        public NetCoreAppSettings(IConfiguration configuration)
        {
        }
    }
}

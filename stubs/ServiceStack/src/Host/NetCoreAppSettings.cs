// Stand-in for ServiceStack's app settings, written from this project's callers (AppHost sets
// AppSettings = new NetCoreAppSettings(configuration)): not ServiceStack's own code.
using Microsoft.Extensions.Configuration;

namespace ServiceStack.Configuration
{
    public interface IAppSettings
    {
        bool Exists(string key);

        string GetString(string name);

        T Get<T>(string name, T defaultValue);
    }

    /// <summary>App settings read from the ASP.NET Core configuration ("Section:Key" names).</summary>
    public class NetCoreAppSettings : IAppSettings
    {
        public NetCoreAppSettings(IConfiguration configuration)
        {
            Configuration = configuration;
        }

        public IConfiguration Configuration { get; }

        public bool Exists(string key) => Configuration[key] != null;

        public string GetString(string name) => Configuration[name];

        public T Get<T>(string name, T defaultValue) => Configuration.GetValue(name, defaultValue);
    }
}

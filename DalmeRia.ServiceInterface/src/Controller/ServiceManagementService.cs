/*
 * Service status and HTTP proxy settings for the desktop service. GetServiceStatus reports the
 * executable's file version and the current DesktopService state, and SetServiceStatusReady allows
 * only the Starting to Ready transition. Proxy changes are tested against the configured API
 * endpoint first. Only on Connected are they applied to the ProxyManager and saved to the settings
 * file, so a failed check leaves the current settings in place.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using DalmeRia.ServiceInterface.ProxyManager;
using DalmeRia.ServiceInterface.Settings;
using DalmeRia.ServiceModel;
using ServiceStack;

namespace DalmeRia.ServiceInterface.Controller;

public class ServiceManagementService : BaseService
{
    public IConfiguration Configuration { get; set; }
    
    public IServiceSettingsFile ServiceSettingsFile { get; set; }
    
    public IProxyManager ProxyManager { get; set; }
    
    public object Any(GetServiceStatus r)
    {
        // Path.Combine returns the second argument unchanged when it is already absolute, so a
        // rooted argv[0] ignores BaseDirectory.
        string fileVersion = FileVersionInfo.GetVersionInfo(Path.Combine(AppContext.BaseDirectory, Environment.GetCommandLineArgs()[0])).FileVersion;
        // The state is mapped between the two ServiceState enums by name, so every
        // ServiceInterface.ServiceState name must also exist in ServiceModel.ServiceState or
        // Enum.Parse throws.
        return new GetServiceStatusResult { ServiceName = "DalmeRia Service", Version = fileVersion, State = Enum.Parse<ServiceModel.ServiceState>(DesktopService.Current.State.ToString()) };
    }

    public void Any(SetServiceStatusReady r)
    {
        // Only Starting may become Ready. A second call, made when the state is already Ready,
        // throws.
        if (DesktopService.Current.State != ServiceInterface.ServiceState.Starting)
        {
            throw new Exception($"Invalid service state '{DesktopService.Current.State}'");
        }

        DesktopService.Current.SetState(ServiceInterface.ServiceState.Ready);
    }

    [Authenticate]
    public object Any(GetProxySettings r)
    {
        // Reloads the file on every read so the answer reflects what is stored. The password is
        // left out of the response.
        ServiceSettingsFile.LoadConfig();
        Settings.HttpProxySettings settings = ServiceSettingsFile.Config.ProxySettings;

        return new ServiceModel.HttpProxySettings
        {
            Type = Enum.Parse<ServiceModel.HttpProxySettingsType>(settings.Type.ToString(), true),
            Host = settings.Host,
            Port = settings.Port,
            Username = settings.Username
        };
    }
    
    [Authenticate]
    public async Task Any(SetProxySettings request)
    {
        Settings.HttpProxySettings proxySettings = new()
        {
            Type = Enum.Parse<Settings.HttpProxySettingsType>(request.Type.ToString(), true),
            Host = request.Host,
            Port = request.Port,
            Username = request.Username,
            Password = request.Password
        };

        var apiEndpoint = Configuration.GetValue("App:FennedorApiEndpoint", "https://api.secure-mail.example");
        
        // Tests the new settings before anything is changed. Any status other than Connected,
        // including ProxyAuthenticationRequired, throws with the manager's last error text.
        ConnectionStatus connectionStatus = await ProxyManager.CheckConnection(proxySettings, apiEndpoint);
        if (connectionStatus != ConnectionStatus.Connected)
        {
            throw new Exception("Error while apply HTTP proxy settings. " + ProxyManager.LastErrorMessage);
        }
        
        // Applied first and only then persisted, so the saved file holds only settings that passed
        // the check.
        ProxyManager.ApplyProxySettings(proxySettings, apiEndpoint);
        
        // Reloads before replacing ProxySettings, so the saved Config starts from what LoadConfig
        // read.
        ServiceSettingsFile.LoadConfig();
        ServiceSettingsFile.Config.ProxySettings = proxySettings;
        ServiceSettingsFile.SaveConfig();
    }
    
    [Authenticate]
    public async Task Any(CheckProxyConnection request)
    {
        Settings.HttpProxySettings proxySettings = new()
        {
            Type = Enum.Parse<Settings.HttpProxySettingsType>(request.Type.ToString(), true),
            Host = request.Host,
            Port = request.Port,
            Username = request.Username,
            Password = request.Password
        };
        
        var apiEndpoint = Configuration.GetValue("App:FennedorApiEndpoint", "https://api.secure-mail.example");
        
        // Same check as SetProxySettings, but nothing is applied or saved.
        ConnectionStatus connectionStatus = await ProxyManager.CheckConnection(proxySettings, apiEndpoint);
        if (connectionStatus != ConnectionStatus.Connected)
        {
            throw new Exception("Error while apply HTTP proxy settings. " + ProxyManager.LastErrorMessage);
        }
    }
}

namespace DalmeRia.ServiceInterface.Settings;

/// <summary>
/// Settings shared with the UI through service.json.
/// </summary>
public class ServiceSettings
{
    public string ApiKey { get; set; }

    public string ServiceUrl { get; set; }

    public string ServiceBinPath { get; set; }

    public HttpProxySettings ProxySettings { get; set; } = new HttpProxySettings();
}

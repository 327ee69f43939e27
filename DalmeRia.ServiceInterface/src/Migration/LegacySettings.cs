namespace DalmeRia.ServiceInterface.Migration;

/// <summary>
/// The settings.json of a legacy FENNEDOR program.
/// </summary>
public class LegacySettings
{
    public LegacyHttpProxySettings HTTPProxy { get; set; }
}

public class LegacyHttpProxySettings
{
    public HttpProxySettingsType Type { get; set; }

    public string Host { get; set; }

    public int Port { get; set; }

    public string Username { get; set; }

    public string Password { get; set; }
}

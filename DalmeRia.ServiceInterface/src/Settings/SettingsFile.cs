/*
 * Holds one ServiceSettings in memory. It loads the settings from the JSON file when constructed
 * and on each LoadConfig call, and SaveConfig writes the whole object back as indented JSON.
 */
using System.IO;
using ServiceStack;
using ServiceStack.Text;

namespace DalmeRia.ServiceInterface.Settings;

/// <summary>
/// The service settings as a JSON file; a missing file gives the defaults.
/// </summary>
public class SettingsFile : IServiceSettingsFile
{
    private readonly string _fileName;

    public ServiceSettings Config { get; private set; }

    public SettingsFile(string fileName)
    {
        _fileName = fileName;
        LoadConfig();
    }

    public void LoadConfig()
    {
        var config = File.Exists(_fileName) ? File.ReadAllText(_fileName).FromJson<ServiceSettings>() : null;
        Config = config ?? new ServiceSettings();
        // Keeps ProxySettings non-null even when the JSON leaves it out or null, so readers need
        // no null check.
        Config.ProxySettings ??= new HttpProxySettings();
    }

    public void SaveConfig()
    {
        File.WriteAllText(_fileName, Config.ToJson().IndentJson());
    }
}

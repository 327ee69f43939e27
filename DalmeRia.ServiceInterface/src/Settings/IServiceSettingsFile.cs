/*
 * The service settings file. Callers load it before reading or changing Config and save it
 * afterwards.
 */
namespace DalmeRia.ServiceInterface.Settings;

public interface IServiceSettingsFile
{
    ServiceSettings Config { get; }
    
    void LoadConfig();
    
    void SaveConfig();
}

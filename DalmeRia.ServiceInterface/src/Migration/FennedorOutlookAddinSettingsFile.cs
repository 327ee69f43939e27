namespace DalmeRia.ServiceInterface.Migration;

/// <summary>
/// The settings of FENNEDOR for Outlook.
/// </summary>
public static class FennedorOutlookAddinSettingsFile
{
    private const string FileName = "Outlook/settings.json";

    public static bool Exists() => LegacyFiles.Exists(FileName);

    public static LegacySettings GetSettings() => LegacyFiles.ReadJson<LegacySettings>(FileName);
}

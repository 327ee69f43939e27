namespace DalmeRia.ServiceInterface.Migration;

/// <summary>
/// The settings of FENNEDOR for Windows.
/// </summary>
public static class FennedorWindowsSettingsFile
{
    private const string FileName = "Windows/settings.json";

    public static bool Exists() => LegacyFiles.Exists(FileName);

    public static LegacySettings GetSettings() => LegacyFiles.ReadJson<LegacySettings>(FileName);
}

namespace DalmeRia.ServiceInterface.Migration;

/// <summary>
/// The device id that the legacy FENNEDOR programs stored.
/// </summary>
public static class LegacyDeviceIdFile
{
    private const string FileName = "deviceid";

    public static bool Exists() => LegacyFiles.Exists(FileName);

    public static string GetDeviceId() => LegacyFiles.ReadText(FileName).Trim();
}

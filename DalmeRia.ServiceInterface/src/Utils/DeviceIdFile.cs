using System.IO;

namespace DalmeRia.ServiceInterface.Utils;

/// <summary>
/// The device id of this installation, in the DalmeRia settings folder.
/// </summary>
public static class DeviceIdFile
{
    private static string FileName => Path.Combine(AppDataFolder.Roaming, "DalmeRia", "deviceid");

    public static bool Exists()
    {
        return File.Exists(FileName);
    }

    public static string GetDeviceId()
    {
        return File.ReadAllText(FileName).Trim();
    }

    public static void SetDeviceId(string deviceId)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(FileName)!);
        File.WriteAllText(FileName, deviceId);
    }
}

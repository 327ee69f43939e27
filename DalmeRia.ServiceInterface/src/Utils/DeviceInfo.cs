using System;

namespace DalmeRia.ServiceInterface.Utils;

public static class DeviceInfo
{
    /// <summary>
    /// The stored device id, or null when none was stored.
    /// </summary>
    public static string? GetDeviceId()
    {
        return DeviceIdFile.Exists() ? DeviceIdFile.GetDeviceId() : null;
    }

    public static string GetDeviceName()
    {
        return Environment.MachineName;
    }
}

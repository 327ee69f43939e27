using System;
using System.IO;

namespace DalmeRia.ServiceInterface.Utils;

/// <summary>
/// The roaming application data folder, which holds the DalmeRia settings and the legacy FENNEDOR files.
/// </summary>
public static class AppDataFolder
{
    public static string Roaming => Environment.OSVersion.Platform == PlatformID.Unix
        ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Library/Application Support")
        : Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
}

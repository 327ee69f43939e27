using System;
using System.IO;

namespace DalmeRia.ServiceInterface.Utils;

/// <summary>
/// The roaming application data folder, as ConfigureServices computes it for the settings.
/// </summary>
public static class AppDataFolder
{
    public static string Roaming => Environment.OSVersion.Platform == PlatformID.Unix
        ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Library/Application Support")
        : Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
}

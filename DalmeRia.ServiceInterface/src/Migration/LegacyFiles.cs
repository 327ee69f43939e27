using System.IO;
using DalmeRia.ServiceInterface.Utils;
using ServiceStack;

namespace DalmeRia.ServiceInterface.Migration;

/// <summary>
/// The files of the legacy FENNEDOR programs, by their path in the FENNEDOR folder.
/// </summary>
internal static class LegacyFiles
{
    public static string GetPath(string relativePath) => Path.Combine(AppDataFolder.Roaming, "FENNEDOR", relativePath);

    public static bool Exists(string relativePath) => File.Exists(GetPath(relativePath));

    public static string ReadText(string relativePath) => File.ReadAllText(GetPath(relativePath));

    public static T ReadJson<T>(string relativePath) => ReadText(relativePath).FromJson<T>();
}

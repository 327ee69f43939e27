using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace DalmeRia.Tests;

/// <summary>
/// Points HOME at a temporary folder for the whole test run, holding the files that the legacy
/// FENNEDOR programs left there.
/// </summary>
internal static class TestEnvironment
{
    public static string Home { get; private set; } = "";

    public static string RoamingFolder => Path.Combine(Home, "Library/Application Support");

    [ModuleInitializer]
    internal static void Init()
    {
        Home = Directory.CreateTempSubdirectory("dalmeria-home").FullName;
        Environment.SetEnvironmentVariable("HOME", Home);

        var legacy = Path.Combine(RoamingFolder, "FENNEDOR");
        Directory.CreateDirectory(Path.Combine(legacy, "Outlook"));
        File.WriteAllText(Path.Combine(legacy, "Outlook/settings.json"),
            "{\"HTTPProxy\":{\"Type\":\"NoProxy\",\"Host\":\"proxy.legacy.example\",\"Port\":3128,\"Username\":\"legacy-user\",\"Password\":\"legacy-pass\"}}");
        File.WriteAllText(Path.Combine(legacy, "deviceid"), "legacy-device-42\n");
        File.WriteAllText(Path.Combine(legacy, "accounts.json"), "[{\"Username\":\"old@legacy.example\",\"Password\":\"old-secret\"}]");
    }
}

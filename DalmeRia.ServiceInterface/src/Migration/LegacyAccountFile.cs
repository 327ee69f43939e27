using System.Collections.Generic;

namespace DalmeRia.ServiceInterface.Migration;

/// <summary>
/// The accounts of the legacy FENNEDOR programs (accounts.json, a JSON list).
/// </summary>
public static class LegacyAccountFile
{
    private const string FileName = "accounts.json";

    public static bool Exists() => LegacyFiles.Exists(FileName);

    public static IList<LegacyAccount> GetAccounts() => LegacyFiles.ReadJson<List<LegacyAccount>>(FileName) ?? new List<LegacyAccount>();
}

/*
 * Returns the user names and passwords of accounts found in the legacy account file, to
 * authenticated callers only. When the file does not exist, the list is empty rather than an
 * error.
 */
using System.Collections.Generic;
using DalmeRia.ServiceModel;
using ServiceStack;

namespace DalmeRia.ServiceInterface.Controller;

public class MigrationManagementService : BaseService
{
    [Authenticate]
    public object Any(GetLegacySettings request)
    {
        return new LegacySettings
        {
            Accounts = GetLegacyAccounts()
        };
    }

    private List<LegacyAccount> GetLegacyAccounts()
    {
        List<LegacyAccount> resultAccounts = new List<LegacyAccount>();

        if (Migration.LegacyAccountFile.Exists())
        {
            IList<Migration.LegacyAccount> legacyAccounts = Migration.LegacyAccountFile.GetAccounts();

            foreach (Migration.LegacyAccount legacyAccount in legacyAccounts)
            {
                resultAccounts.Add(new LegacyAccount
                {
                    Username = legacyAccount.Username,
                    Password = legacyAccount.GetPassword()
                });
            }
        }

        return resultAccounts;
    }
}

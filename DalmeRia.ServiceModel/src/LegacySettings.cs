/*
 * Legacy settings payload: the stored accounts and chosen update channel.
 */
using System.Collections.Generic;

namespace DalmeRia.ServiceModel
{

    public class LegacySettings
    {
        public List<LegacyAccount> Accounts { get; set; }
        public UpdateChannel UpdateChannel { get; set; }
    }
}

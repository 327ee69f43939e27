/*
 * GET request returning LegacySettings, that is, old accounts and update channel; its notes mark
 * it obsolete.
 */
using ServiceStack;

namespace DalmeRia.ServiceModel
{

    [Route("/v1/migration/legacy-settings", Verbs="GET", Notes = "\r\n(Obsolete) Not used by DalmeRia\r\n")]
    [Tag("Migration")]
    public class GetLegacySettings : IReturn<LegacySettings>, IGet
    {
    }

}

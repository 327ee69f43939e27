/*
 * Update track stored in LegacySettings; Stable is the default value.
 */
namespace DalmeRia.ServiceModel
{
    public enum UpdateChannel
    {
        Stable,
        Beta
    }
}

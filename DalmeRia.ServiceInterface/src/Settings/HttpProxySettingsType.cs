/*
 * Stored proxy mode, parsed by name, case-insensitively, from request enums.
 */
namespace DalmeRia.ServiceInterface.Settings;

public enum HttpProxySettingsType
{
    SystemDefault,
    NoProxy,
    CustomProxy
}

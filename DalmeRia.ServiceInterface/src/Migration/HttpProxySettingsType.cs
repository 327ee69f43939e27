/*
 * Proxy modes in the migration namespace, with the same names as the settings enum.
 */
using DalmeRia.ServiceInterface.Settings;

namespace DalmeRia.ServiceInterface.Migration;

public enum HttpProxySettingsType
{
    SystemDefault,
    NoProxy,
    CustomProxy
}

/*
 * Update channels in the migration namespace, either stable or beta releases.
 */
namespace DalmeRia.ServiceInterface.Migration;

public enum UpdateChannel
{
    Stable,
    Beta
}

/*
 * Lifecycle states of the desktop service. Their names must match the model enum, because
 * GetServiceStatus maps between them by name.
 */
namespace DalmeRia.ServiceInterface
{
    public enum ServiceState
    {
        Unknown,
        Starting,
        Ready,
        Stopping,
        Terminated
    }
}

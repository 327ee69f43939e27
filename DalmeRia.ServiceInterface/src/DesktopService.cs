using DalmeRia.ServiceInterface.Exceptions;

namespace DalmeRia.ServiceInterface
{
    /// <summary>
    /// State of the running service, shared by the whole process.
    /// </summary>
    public class DesktopService
    {
        public static DesktopService Current { get; } = new DesktopService();

        public ServiceState State { get; private set; } = ServiceState.Unknown;

        public void SetState(ServiceState state)
        {
            State = state;
        }

        /// <summary>
        /// Mail processing needs the UI to have signed in its accounts and called ready first.
        /// </summary>
        public void CheckReadyState()
        {
            if (State != ServiceState.Ready)
            {
                throw new ServiceNotReadyException($"Service is not ready, state '{State}'");
            }
        }
    }
}

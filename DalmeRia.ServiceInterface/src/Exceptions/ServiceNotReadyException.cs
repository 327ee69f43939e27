using System;
using DalmeRia.ServiceInterface.KeyStore;
using DalmeRia.ServiceInterface.MailProcessor;

namespace DalmeRia.ServiceInterface.Exceptions
{
  /// <summary>
  /// Indicates the service is not ready to operate due to missing configuration.
  /// </summary>
  public class ServiceNotReadyException : Exception
  {
    /// <summary>
    /// Create instance of <see cref="ServiceNotReadyException"/>.
    /// </summary>
    public ServiceNotReadyException(string message): base(message)
    {
    }
  }
}

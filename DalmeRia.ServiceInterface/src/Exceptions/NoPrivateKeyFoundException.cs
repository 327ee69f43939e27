using System;

namespace DalmeRia.ServiceInterface.Exceptions
{
  /// <summary>
  /// Indicates no matching private key was found.
  /// </summary>
  public class NoPrivateKeyFoundException : Exception
  {
    /// <summary>
    /// Create new <see cref="NoPrivateKeyFoundException"/>.
    /// </summary>
    /// <param name="message">The message.</param>
    public NoPrivateKeyFoundException(string message) : base(message)
    {
    }
  }
}

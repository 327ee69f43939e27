using System;


namespace DalmeRia.ServiceInterface.Exceptions
{
  /// <summary>
  /// Indicates the user has canceled a process.
  /// </summary>
  public class CanceledByUserException: Exception
  {
    /// <summary>
    /// Creates a new <see cref="CanceledByUserException"/> instance.
    /// </summary>
    /// <param name="message">Error message.</param>
    public CanceledByUserException(string message) : base(message)
    {
    }
  }
}

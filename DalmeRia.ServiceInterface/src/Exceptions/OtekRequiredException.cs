using System;

namespace DalmeRia.ServiceInterface.Exceptions
{
  /// <summary>
  /// Indicates a recipient is missing a FENNEDOR account and thus a one time encryption key is required.
  /// </summary>
  public class OtekRequiredException: Exception
  {
    /// <summary>
    /// Creates a new <see cref="OtekRequiredException"/> instance.
    /// </summary>
    /// <param name="message">Error message.</param>
    public OtekRequiredException(string message) : base(message)
    {
    }
  }
}

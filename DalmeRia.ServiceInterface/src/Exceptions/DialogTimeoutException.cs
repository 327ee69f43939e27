using System;


namespace DalmeRia.ServiceInterface.Exceptions
{
  /// <summary>
  /// Indicates the dialog within the ServiceInterface has timed out.
  /// </summary>
  public class DialogTimeoutException: Exception
  {
    /// <summary>
    /// Creates a new <see cref="DialogTimeoutException"/> instance.
    /// </summary>
    /// <param name="message">Error message.</param>
    public DialogTimeoutException(string message) : base(message)
    {
    }
  }
}

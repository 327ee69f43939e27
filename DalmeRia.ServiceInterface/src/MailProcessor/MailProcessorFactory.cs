using Fennedor.Client;
using DalmeRia.ServiceInterface.KeyStore;

namespace DalmeRia.ServiceInterface.MailProcessor
{
  /// <summary>
  /// Creates instances of <see cref="MailEncoder"/> and <see cref="MailDecoder"/>
  /// </summary>
  public class MailProcessorFactory: IMailProcessorFactory
  {
    /// <summary>
    /// Each encoder gets both dependencies; each decoder gets only the session manager.
    /// </summary>
    private readonly IFennedorSessionManager _fennedorSessionManager;
    private readonly IPublicKeyStore _keyStore;

    /// <summary>
    /// Create instance of <see cref="MailProcessorFactory"/>.
    /// </summary>
    public MailProcessorFactory(IFennedorSessionManager fennedorSessionManager, IPublicKeyStore keyStore)
    {
      _fennedorSessionManager = fennedorSessionManager;
      _keyStore = keyStore;
    }

    /// <summary>
    /// Create an instance of <see cref="MailEncoder"/>.
    /// </summary>
    public MailEncoder CreateMailEncoder()
    {
      // Every call builds a new instance; nothing is cached here.
      return new MailEncoder(_fennedorSessionManager, _keyStore);
    }

    /// <summary>
    /// Create an instance of <see cref="MailDecoder"/>.
    /// </summary>
    public MailDecoder CreateMailDecoder()
    {
      return new MailDecoder(_fennedorSessionManager);
    }
  }
}

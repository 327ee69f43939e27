using System;
using System.Threading.Tasks;
using Fennedor.Client;
using DalmeRia.ServiceModel;
using ServiceStack;

namespace DalmeRia.ServiceInterface.Controller
{
  public class AccountManagementService : BaseService
  {
    private static FennedorClient _registrationSession;

    [Authenticate]
    public async Task Any(RegisterAccount request)
    {
      _registrationSession = FennedorSessionManager.GetFennedorClient();
      await _registrationSession.RegisterAccountAsync(request.Address);
    }

    [Authenticate]
    public async Task Any(ValidateRegistrationVerifier request)
    {
      if (_registrationSession == null)
      {
        throw new InvalidOperationException("RegisterAccount must done first.");
      }

      await _registrationSession.ValidateRegistrationVerifierAsync(request.RegistrationVerifier);
    }

    [Authenticate]
    public async Task Any(CreateAccount request)
    {
      if (_registrationSession == null)
      {
        throw new InvalidOperationException("RegisterAccount must done first.");
      }

      await _registrationSession.CreateAccountAsync(request.Address, request.Password, request.RegistrationPin);
      FennedorSessionManager.AddSession(request.Address, _registrationSession);
      _registrationSession = null;
    }
  }
}

/*
 * Runs account registration as three requests keyed by address. RegisterAccount stores a fresh
 * client in a static map. ValidateRegistrationVerifier and CreateAccount look that client up and
 * throw if it is absent. CreateAccount then hands the client to the session manager and removes it
 * from the map.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Fennedor.Client;
using DalmeRia.ServiceModel;
using ServiceStack;

namespace DalmeRia.ServiceInterface.Controller
{
  public class AccountManagementService : BaseService
  {
    /// <summary>
    /// The client session of each registration under way, by address.
    /// </summary>
    private static readonly ConcurrentDictionary<string, FennedorClient> _registrationSessions = new ConcurrentDictionary<string, FennedorClient>();

    [Authenticate]
    public async Task Any(RegisterAccount request)
    {
      // Assigning by index replaces any client already stored for the same address, so a repeated
      // RegisterAccount restarts the flow with a new client.
      var registrationSession = _registrationSessions[request.Address] = FennedorSessionManager.GetFennedorClient();
      await registrationSession.RegisterAccountAsync(request.Address);
    }

    [Authenticate]
    public async Task Any(ValidateRegistrationVerifier request)
    {
      if (!_registrationSessions.TryGetValue(request.Address, out var registrationSession))
      {
        throw new InvalidOperationException("RegisterAccount must done first.");
      }

      await registrationSession.ValidateRegistrationVerifierAsync(request.RegistrationVerifier);
    }

    [Authenticate]
    public async Task Any(CreateAccount request)
    {
      if (!_registrationSessions.TryGetValue(request.Address, out var registrationSession))
      {
        throw new InvalidOperationException("RegisterAccount must done first.");
      }

      await registrationSession.CreateAccountAsync(request.Address, request.Password, request.RegistrationPin);
      FennedorSessionManager.AddSession(request.Address, registrationSession);
      // The entry is removed only after CreateAccountAsync completes. If that call throws, the
      // client stays in the map.
      _registrationSessions.TryRemove(request.Address, out _);
    }
  }
}

using System;
using Fennedor.Client;
using DalmeRia.ServiceInterface.Auth;
using DalmeRia.ServiceInterface.KeyStore;
using ServiceStack;

namespace DalmeRia.ServiceInterface.Controller
{
  /// <summary>
  /// Base for services that need the current user's session and its FENNEDOR client session.
  /// </summary>
  public class BaseService : Service
  {
    public IFennedorSessionManager FennedorSessionManager { get; set; }

    /// <summary>
    /// Gets the current user's session.
    /// </summary>
    /// <value>
    /// The user's session.
    /// </value>
    public DalmeRiaSession Session => SessionAs<DalmeRiaSession>();


    /// <summary>
    /// Returns the FENNEDOR client session of the given user.
    /// </summary>
    /// <param name="username">The username.</param>
    /// <returns>The FENNEDOR client session of the given user.</returns>
    /// <exception cref="System.Exception">
    /// No session found for {username}
    /// </exception>
    protected FennedorClient GetFennedorSessionByUsername(string username)
    {
      var session = FennedorSessionManager.GetSession(username);
      // Unlike GetSession, this never creates a session, so a user without one fails the request
      // with an exception naming them.
      if (session == null)
      {
        throw new Exception($"No session found for {username}");
      }
      return session;
    }

    /// <summary>
    /// Gets a session to the cloud service.
    /// </summary>
    /// <param name="userName">The user name.</param>
    protected FennedorClient GetSession(string userName)
    {
      var session = FennedorSessionManager.GetSession(userName);

      // No session exists for this user yet, so one is created on demand rather than failing.
      if (session == null)
      {
        session = FennedorSessionManager.CreateSession(userName);
      }

      return session;
    }
  }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Org.BouncyCastle.Bcpg.OpenPgp;
using Fennedor.Client;
using Solterix.Logging;
using Solterix.Pgp;

// ReSharper disable InconsistentlySynchronizedField

namespace DalmeRia.ServiceInterface.KeyStore
{
  /// <summary>
  /// Caches public key rings by lowercased user id and asks the cloud service on a miss; every
  /// dictionary access holds a lock on _publicKeys.
  /// </summary>
  public class PublicKeyStoreCache : IPublicKeyStore
  {
    private static readonly ILogger? Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod()?.DeclaringType);

    private readonly IFennedorSessionManager _fennedorSessionManager;

    private Dictionary<string, PgpPublicKeyRing> _publicKeys = new();

    /// <summary>
    /// Create instance of <see cref="PublicKeyStoreCache"/>.
    /// </summary>
    public PublicKeyStoreCache(IFennedorSessionManager fennedorSessionManager)
    {
      _fennedorSessionManager = fennedorSessionManager;
    }

    /// <summary>
    /// Adds a public key [publicKey] to the local store.
    /// </summary>
    /// <param name="publicKey">The public key.</param>
    public void AddPublicKey(string publicKey)
    {
      var keyRing = PgpUtils.LoadPublicKeyFromString(publicKey);
      AddPublicKey(keyRing);
    }

    /// <summary>
    /// Adds a public key to the local store.
    /// </summary>
    /// <param name="publicKeyRing">The public key.</param>
    public void AddPublicKey(PgpPublicKeyRing publicKeyRing)
    {
      var keyUserId = PgpUtils.GetFirstUserId(PgpUtils.GetEncryptionKey(publicKeyRing)).ToLower();

      lock (_publicKeys)
      {
        // The first ring stored for a user id stays; a later ring with the same id is ignored, not
        // swapped in.
        if (_publicKeys.ContainsKey(keyUserId) == false)
        {
          _publicKeys.Add(keyUserId, publicKeyRing);
        }
      }
    }

    /// <summary>
    /// Gets the public key for the specified user address.
    /// </summary>
    /// <param name="address">The user address.</param>
    /// <returns>The public key or <c>null</c> if no key could be found for the specified address.</returns>
    public async Task<PgpPublicKeyRing?> GetPublicKeyForAddress(string address)
    {
      address = address.ToLower();

      Log.LogDebug("Lookup public key for {address} ...", address);

      lock (_publicKeys)
      {
        if (_publicKeys.TryGetValue(address, out var publicKeyRing))
        {
          Log.LogDebug("Public key for {address} found in cache", address);

          return publicKeyRing;
        }
      }

      // The cloud call runs outside the lock, so two concurrent misses may both query;
      // AddPublicKey keeps whichever result lands first.
      Log.LogDebug("Request public key for {address} from FENNEDOR cloud service", address);

      // Any failure, including having no connected session, is logged and ends as a null result.
      try
      {
        var pgpPublicKeyRingFromCloud = await LookupPublicKey(address);
        if (pgpPublicKeyRingFromCloud != null)
        {
          // Stored under the ring's own first user id, which need not equal the requested address.
          AddPublicKey(pgpPublicKeyRingFromCloud);
          return pgpPublicKeyRingFromCloud;
        }
      }
      catch (Exception e)
      {
        Log.LogError(e, "Error while requesting public key from FENNEDOR cloud service");
      }

      Log.LogWarning("Public key for {address} not found", address);
      return null;
    }

    private async Task<PgpPublicKeyRing?> LookupPublicKey(string address)
    {
      // Takes the first connected session of any user, not that of the requester.
      var fennedorSession = _fennedorSessionManager.Sessions.FirstOrDefault(x => x.ConnectionStatus == Solterix.Client.Base.ConnectionStatus.Connected);
      if (fennedorSession == null)
      {
        throw new Exception("No authenticated FENNEDOR session found.");
      }

      var publicKeyString = await fennedorSession.GetPublicKeyByAddressAsync(address);
      // A null or empty reply means no key is known, reported as null rather than an error.
      if (string.IsNullOrEmpty(publicKeyString))
      {
        return null;
      }

      return PgpUtils.LoadPublicKeyFromString(publicKeyString!);
    }
  }
}

/*
 * Wraps the Fennedor service API for one user session. Most methods build a request object, pass
 * it to the inherited Send or SendAsync, and return the response or one field of it, in paired
 * blocking and awaitable forms. Authentication keeps the plain password and its hash in fields:
 * the hash goes to the server, while the password unlocks and re-protects the PGP secret key.
 * GetKeys fetches the user key, checks the session's organization master key, re-encrypts the key
 * ring and its password key as needed, and saves any change back. GetFennedorAccount builds a
 * cached account from those keys, and each new authentication clears that cache.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Org.BouncyCastle.Bcpg;
using Org.BouncyCastle.Bcpg.OpenPgp;
using Fennedor.Client.Log;
using Fennedor.Common;
using Solterix.Client.Base;
using Solterix.Pgp;
using ServiceStack;

namespace Fennedor.Client
{
    /// <summary>
    /// Gets request transport and Username from BaseClient. The fields here hold per-session
    /// secrets, so one instance serves one signed-in user at a time.
    /// </summary>
    public class FennedorClient : BaseClient, IFennedorKeyProvider
    {
        /// <summary>
        /// The static field initializer runs inside the type's static constructor, so
        /// GetCurrentMethod().DeclaringType is FennedorClient. Log entries therefore use that
        /// category, and all instances share this one logger.
        /// </summary>
        private static readonly ILogger _log = Logger.Factory.CreateLogger(MethodBase.GetCurrentMethod().DeclaringType!);
        /// <summary>
        /// Plain password from the Password-type constructor or the last Authenticate call. It is
        /// the passphrase handed to ReEncryptUserKey and copied into each built account. It stays
        /// null when the client was built with another secret type or without credentials.
        /// </summary>
        private string _password;
        /// <summary>
        /// Derived from username and password by FennedorKeyManagement.GetPasswordHash.
        /// Authenticate passes this to the base class in place of the password, and CreateAccount
        /// sends a hash made the same way.
        /// </summary>
        private string _passwordHash;
        /// <summary>
        /// Built lazily on first use and refreshed only after a new authentication, so key changes
        /// made later in the session are not reflected here.
        /// </summary>
        private FennedorAccount _account;

        #region Session

        /// <summary>
        /// GetKeys uses the OrganizationId of this response to decide whether an organization
        /// master key applies.
        /// </summary>
        public GetSessionStatusResponse GetSessionStatus()
        {
            return Send(new GetSessionStatusRequest());
        }

        public async Task<GetSessionStatusResponse> GetSessionStatusAsync()
        {
            return await SendAsync(new GetSessionStatusRequest());
        }

        #endregion
        
        #region Account

        public RegisterAddressResponse RegisterAccount(string address)
        {
            return Send(new RegisterAddressRequest
            {
                Address = address
            });
        }

        public async Task<RegisterAddressResponse> RegisterAccountAsync(string address)
        {
            return await SendAsync(new RegisterAddressRequest
            {
                Address = address
            });
        }

        /// <summary>
        /// Lets the caller check a registration verifier before CreateAccount submits the same
        /// verifier together with the new keys.
        /// </summary>
        public ValidateRegistrationVerifierResponse ValidateRegistrationVerifier(string registrationVerifier)
        {
            return Send(new ValidateRegistrationVerifierRequest
            {
                RegistrationVerifier = registrationVerifier
            });
        }

        public async Task<ValidateRegistrationVerifierResponse> ValidateRegistrationVerifierAsync(string registrationVerifier)
        {
            return await SendAsync(new ValidateRegistrationVerifierRequest
            {
                RegistrationVerifier = registrationVerifier
            });
        }

        /// <summary>
        /// Generates an RSA key ring from username and password, then serializes both rings to
        /// strings. It sends them with the password hash, so the request carries the hash and the
        /// key rings but not the plain password. The keys are marked Version 1, so a later GetKeys
        /// does not re-wrap the password key for the Version 0 reason alone.
        /// </summary>
        public void CreateAccount(string username, string password, string registrationVerifier)
        {
            var pgpKeyGenerator = new PgpKeyGenerator();
            pgpKeyGenerator.GenerateKeyRingWithRsaKeys(username, password);

            var passwordHash = FennedorKeyManagement.GetPasswordHash(username, password);
            var secretKey = PgpUtils.SaveSecretKeyToString(pgpKeyGenerator.SecretKeyRing);
            var publicKey = PgpUtils.SavePublicKeyToString(pgpKeyGenerator.PublicKeyRing);

            Send(new CreateAccountRequest
            {
                Address                = username,
                RegistrationVerifier   = registrationVerifier,
                PasswordHash           = passwordHash,
                Keys = new Keys
                {
                    PgpSecretKey       = secretKey,
                    PgpPublicKey       = publicKey,
                    Version            = 1
                }
            });
        }
        
        public async Task CreateAccountAsync(string username, string password, string registrationVerifier)
        {
            var pgpKeyGenerator = new PgpKeyGenerator();
            // RSA key generation is CPU-heavy, so Task.Run moves it to a thread-pool thread and
            // the calling thread is not blocked while the keys are generated.
            await Task.Run(() => pgpKeyGenerator.GenerateKeyRingWithRsaKeys(username, password));

            var passwordHash = FennedorKeyManagement.GetPasswordHash(username, password);
            var secretKey = PgpUtils.SaveSecretKeyToString(pgpKeyGenerator.SecretKeyRing);
            var publicKey = PgpUtils.SavePublicKeyToString(pgpKeyGenerator.PublicKeyRing);

            await SendAsync(new CreateAccountRequest
            {
                Address                = username,
                RegistrationVerifier   = registrationVerifier,
                PasswordHash           = passwordHash,
                Keys = new Keys
                {
                    PgpSecretKey       = secretKey,
                    PgpPublicKey       = publicKey,
                    Version            = 1
                }
            });
        }

        /// <summary>
        /// Returns only the Key text of the response; LookupByKeyIdAsync parses this same text into
        /// a key ring.
        /// </summary>
        public string LookupPublicKeyByKeyId(string keyId)
        {
            return Send(new GetPublicKeyByIdRequest
            {
                KeyId = keyId
            }).Key;
        }

        public async Task<string> LookupPublicKeyByKeyIdAsync(string keyId)
        {
            return (await SendAsync(new GetPublicKeyByIdRequest
            {
                KeyId = keyId
            })).Key;
        }

        /// <summary>
        /// Returns only the Key text; GetFennedorRecipient and LookupByUserIdAsync treat an empty
        /// result as no key for the address.
        /// </summary>
        public string LookupPublicKeyByUserId(string address)
        {
            return Send(new GetPublicKeyByAddressRequest
            {
                Address = address
            }).Key;    
        }

        public async Task<string> LookupPublicKeyByUserIdAsync(string address)
        {
            return (await SendAsync(new GetPublicKeyByAddressRequest
            {
                Address = address
            })).Key; 
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised by GetOneTimeEncryptionKey; a handler supplies the key by setting
        /// OneTimeEncryptionKey on the event args it receives.
        /// </summary>
        public event EventHandler<OneTimeEncryptionKeyNeededEventArgs> OneTimeEncryptionKeyNeeded;

        private void OnOneTimeEncryptionKeyNeeded(OneTimeEncryptionKeyNeededEventArgs ea)
        {
            // The null-conditional invoke reads the delegate once; with no subscribers nothing
            // runs and the args keep their default null key.
            OneTimeEncryptionKeyNeeded?.Invoke(this, ea);
        }

        #endregion

        #region Constructor

        /// <summary>
        /// No username or secret reaches the base class here, so _password and _passwordHash stay
        /// null until Authenticate sets them.
        /// </summary>
        public FennedorClient(string baseUrl = "https://api.securemail.example")
            : base(baseUrl)
        {
        }

        /// <summary>
        /// Only the username is set; both secret fields stay null until Authenticate.
        /// </summary>
        public FennedorClient(string username, string baseUrl = "https://api.securemail.example")
            : base(baseUrl, username)
        {
        }

        public FennedorClient(string username, string authSecret, AuthSecretType authSecretType, string baseUrl = "https://api.securemail.example")
            : base(baseUrl, username, authSecret, authSecretType)
        {
            // Only a Password-type secret is kept and hashed. Any other secret type leaves both
            // fields null, so key re-encryption and account building then run with a null
            // password. Unlike Authenticate, the base constructor here receives authSecret
            // unchanged rather than its hash.
            if (authSecretType == AuthSecretType.Password)
            {
                _password     = authSecret;
                _passwordHash = FennedorKeyManagement.GetPasswordHash(username, _password);
            }
        }

        #endregion

        #region Authentication

        /// <summary>
        /// Stores the plain password and its hash, then drops the cached account so the next
        /// GetFennedorAccount reloads keys under the new credentials. It then authenticates with
        /// the hash in place of the password. The fields are set before the base call, so they
        /// already hold the new values even if that call throws.
        /// </summary>
        public override void Authenticate(string username, string password, string authCode = null)
        {
            _password     = password;
            _passwordHash = FennedorKeyManagement.GetPasswordHash(username, _password);
            _account      = null;
            base.Authenticate(username, _passwordHash, authCode);
        }

        /// <summary>
        /// Same steps as Authenticate. The fields change before base.AuthenticateAsync is called,
        /// not when its task completes.
        /// </summary>
        public override Task AuthenticateAsync(string username, string password, string authCode = null)
        {
            _password     = password;
            _passwordHash = FennedorKeyManagement.GetPasswordHash(username, _password);
            _account      = null;
            return base.AuthenticateAsync(username, _passwordHash, authCode);
        }

        #endregion

        #region Keys
        
        /// <summary>
        /// Builds or reuses the cached account through the blocking GetFennedorAccount, then
        /// delegates to the account's own key lookup. It returns null only when no account is
        /// available.
        /// </summary>
        public async Task<PgpPrivateKey> GetPrivateKey(string keyId)
        {
            var account = GetFennedorAccount();
            if (account != null) return await account.GetPrivateKey(keyId);
            return null;
        }

        public async Task<PgpPublicKey> GetPublicKey(string keyId)
        {
            var publicKeyRing = await LookupByKeyIdAsync(keyId);
            // Parses keyId as hexadecimal into the 64-bit id the ring is indexed by. For example,
            // "1A2B" becomes 6699, and "FFFFFFFFFFFFFFFF" becomes -1 because the top bit is set.
            // More than 16 hex digits throws an overflow exception.
            return publicKeyRing.GetPublicKey(Convert.ToInt64(keyId, 16));
        }

        public async Task<PgpPublicKeyRing> LookupByUserIdAsync(string address)
        {
            var publicKey = await LookupPublicKeyByUserIdAsync(address);
            // A null or empty Key from the server yields null instead of a parse attempt.
            return string.IsNullOrEmpty(publicKey) ? null : PgpUtils.LoadPublicKeyFromString(publicKey);
        }

        public async Task<PgpPublicKeyRing> LookupByKeyIdAsync(string keyId)
        {
            var publicKey = await LookupPublicKeyByKeyIdAsync(keyId);
            // Same null-on-empty rule as LookupByUserIdAsync.
            return string.IsNullOrEmpty(publicKey) ? null : PgpUtils.LoadPublicKeyFromString(publicKey);
        }

        /// <summary>
        /// Asks subscribers synchronously for a key and returns whatever the last handler stored.
        /// With no subscriber, or none that sets the property, the result is null.
        /// </summary>
        public string GetOneTimeEncryptionKey()
        {
            var ea = new OneTimeEncryptionKeyNeededEventArgs();
            OnOneTimeEncryptionKeyNeeded(ea);
            return ea.OneTimeEncryptionKey;
        }

        /// <summary>
        /// On the first call, fetches keys through GetKeys, which may re-encrypt and save them. It
        /// then loads the secret ring and uses the returned PasswordKey to decide whether the
        /// account unlocks the ring with the password key or with the password.
        /// </summary>
        public FennedorAccount GetFennedorAccount()
        {
            if (_account == null)
            {
                var keys = GetKeys();
                var secretKeyRing = PgpUtils.LoadSecretKeyFromString(keys.PgpSecretKey);
                // Needs both a PasswordKey and a non-empty encrypted value. When GetKeys has just
                // removed the password key because no master key applies, this is false, which
                // matches the ring having been re-locked with the plain password.
                var usePasswordKey = keys.PasswordKey != null && !string.IsNullOrEmpty(keys.PasswordKey.EncryptedPasswordKey);
                _account = CreateFennedorAccount(secretKeyRing, usePasswordKey);
            }

            return _account;
        }

        /// <summary>
        /// Same caching rule as GetFennedorAccount, with the key fetch awaited.
        /// </summary>
        public async Task<FennedorAccount> GetFennedorAccountAsync()
        {
            if (_account == null)
            {
                var keys = await GetKeysAsync();
                var secretKeyRing = PgpUtils.LoadSecretKeyFromString(keys.PgpSecretKey);
                var usePasswordKey = keys.PasswordKey != null && !string.IsNullOrEmpty(keys.PasswordKey.EncryptedPasswordKey);
                _account = CreateFennedorAccount(secretKeyRing, usePasswordKey);
            }

            return _account;
        }

        /// <summary>
        /// Copies the session's username, password and hash into the account and hands it the
        /// secret ring together with the password-key flag.
        /// </summary>
        private FennedorAccount CreateFennedorAccount(PgpSecretKeyRing secretKeyRing, bool usePasswordKey)
        {
            var account = new FennedorAccount
            {
                Username = Username,
                Password = _password,
                PasswordHash = _passwordHash,
            };

            account.SetSecretKey(secretKeyRing, usePasswordKey);

            // A fresh list each time, filled with the id of every secret key in the ring,
            // formatted by PgpUtils.KeyIdToString, in the order GetSecretKeys yields them.
            account.KeyIds = new List<string>();

            foreach (var key in secretKeyRing.GetSecretKeys())
            {
                account.KeyIds.Add(PgpUtils.KeyIdToString(key.KeyId));
            }

            return account;
        }

        /// <summary>
        /// Always returns a recipient; its key is null when the server has no key text for the
        /// address, so callers must check it.
        /// </summary>
        public FennedorRecipient GetFennedorRecipient(string address)
        {
            var publicKey = LookupPublicKeyByUserId(address);
            return new FennedorRecipient(address, string.IsNullOrEmpty(publicKey) ? null : PgpUtils.LoadPublicKeyFromString(publicKey));
        }

        /// <summary>
        /// Same null-key rule as GetFennedorRecipient.
        /// </summary>
        public async Task<FennedorRecipient> GetFennedorRecipientAsync(string address)
        {
            var publicKey = await LookupPublicKeyByUserIdAsync(address);
            return new FennedorRecipient(address, string.IsNullOrEmpty(publicKey) ? null : PgpUtils.LoadPublicKeyFromString(publicKey));
        }

        #endregion
        
        #region Mail
        
        /// <summary>
        /// No decryption happens here; the bytes are returned as the service sends them.
        /// </summary>
        public byte[] GetMail(string id)
        {
            return Send(new GetMailRequest
            {
                Id = id
            });
        }
        
        public async Task<byte[]> GetMailAsync(string id)
        {
            return await SendAsync(new GetMailRequest
            {
                Id = id
            });
        }

        public void DeleteMail(string id)
        {
            Send(new DeleteMailRequest
            {
                Id = id
            });
        }

        public Task DeleteMailAsync(string id)
        {
            return SendAsync(new DeleteMailRequest
            {
                Id = id
            });
        }

        /// <summary>
        /// Reduces each recipient to its Address and forwards to the string overload.
        /// </summary>
        public void SendMail(IEnumerable<IFennedorRecipient> recipients, string subject, Stream stream)
        {
            SendMail(recipients.Select(r => r.Address), subject, stream);
        }

        /// <summary>
        /// Posts the message as a multipart upload. The recipients and subject travel as JSON
        /// metadata on the request, and the stream goes as a single file part with a fixed content
        /// type and file name. The recipient sequence is enumerated once by ToList before encoding.
        /// </summary>
        public void SendMail(IEnumerable<string> recipients, string subject, Stream stream)
        {
            var metaData = new
            {
                recipients = recipients.ToList(),
                subject
            };

            var sendSecureMailRequest = new SendSecureMailRequest
            {
                MetaData = EncodeMetaData(metaData),
            };

            // The stream is not disposed here, so the caller keeps ownership of it.
            var uploadFile = new UploadFile(stream)
            {
                ContentType = "application/securemail",
                FileName = "fennedor.securemail"
            };

            ((ServiceClientBase)GetServiceClient()).PostFilesWithRequest<SendSecureMailRequest>(sendSecureMailRequest, new[] { uploadFile });
        }

        /// <summary>
        /// Serializes with ServiceStack's ToJson under a scoped PascalCase setting, so SendMail's
        /// anonymous object becomes {"Recipients":[...],"Subject":"..."}. Disposing the scope
        /// restores the previous JSON config, so other serialization is unaffected.
        /// </summary>
        private string EncodeMetaData(object metaData)
        {
            using (ServiceStack.Text.JsConfig.With(new ServiceStack.Text.Config
            {
                TextCase = ServiceStack.Text.TextCase.PascalCase,
            }))
            {
                return metaData.ToJson();
            }
        }

        #endregion

        #region Mailbox

        /// <summary>
        /// Page, page size and filter go to the server unchanged; the defaults ask for page 0 with
        /// 25 rows and no filter.
        /// </summary>
        public PagingResponse<MailboxItem> GetInbox(int page = 0, int rowsPerPage = 25, string filter = null)
        {
            return Send(new GetInboxRequest
            {
                Page = page,
                RowsPerPage = rowsPerPage,
                Filter = filter
            });
        }

        public async Task<PagingResponse<MailboxItem>> GetInboxAsync(int page = 0, int rowsPerPage = 25, string filter = null)
        {
            return await SendAsync(new GetInboxRequest
            {
                Page        = page,
                RowsPerPage = rowsPerPage,
                Filter      = filter
            });
        }

        /// <summary>
        /// Same paging parameters and defaults as GetInbox.
        /// </summary>
        public PagingResponse<MailboxItem> GetOutbox(int page = 0, int rowsPerPage = 25, string filter = null)
        {
            return Send(new GetOutboxRequest
            {
                Page        = page,
                RowsPerPage = rowsPerPage,
                Filter      = filter
            });
        }

        public async Task<PagingResponse<MailboxItem>> GetOutboxAsync(int page = 0, int rowsPerPage = 25, string filter = null)
        {
            return await SendAsync(new GetOutboxRequest
            {
                Page = page,
                RowsPerPage = rowsPerPage,
                Filter = filter
            });
        }

        #endregion

        #region Organization

        /// <summary>
        /// GetKeys reads Fingerprint and Key from this response; when either is null it proceeds as
        /// if no master key exists.
        /// </summary>
        public GetCurrentMasterPublicKeyResponse GetCurrentMasterPublicKey(string organizationId)
        {
            return Send(new GetCurrentMasterPublicKeyRequest
            {
                OrgId = organizationId
            });
        }

        public async Task<GetCurrentMasterPublicKeyResponse> GetCurrentMasterPublicKeyAsync(string organizationId)
        {
            return await SendAsync(new GetCurrentMasterPublicKeyRequest
            {
                OrgId = organizationId
            });
        }

        /// <summary>
        /// Returns the organization's key set as the server sends it; GetKeys only needs the public
        /// part, which it gets from GetCurrentMasterPublicKey.
        /// </summary>
        public Keys GetCurrentMasterKey(string organizationId)
        {
            return Send(new GetCurrentMasterKeysRequest()
            {
                OrgId = organizationId
            });
        }

        public async Task<Keys> GetCurrentMasterKeyAsync(string organizationId)
        {
            return await SendAsync(new GetCurrentMasterKeysRequest()
            {
                OrgId = organizationId
            });
        }

        public GetOrganizationResponse GetOrganization(string organizationId)
        {
            return Send(new GetOrganizationRequest()
            {
                Id = organizationId
            });
        }

        public async Task<GetOrganizationResponse> GetOrganizationAsync(string organizationId)
        {
            return await SendAsync(new GetOrganizationRequest()
            {
                Id = organizationId
            });
        }

        public PagingResponse<OrganizationMember> GetOrganizationMembers(string organizationId)
        {
            return Send(new GetOrganizationMembersRequest
            {
                Id = organizationId,
            });
        }

        public async Task<PagingResponse<OrganizationMember>> GetOrganizationMembersAsync(string organizationId)
        {
            return await SendAsync(new GetOrganizationMembersRequest
            {
                Id = organizationId,
            });
        }

        /// <summary>
        /// Takes a ready password hash and key set from the caller; unlike CreateAccount, nothing
        /// is generated or hashed here.
        /// </summary>
        public void CreateOrganizationAccount(string address, string passwordHash, Keys keys)
        {
            Send(new CreateOrganizationAccount
            {
                Address = address,
                PasswordHash = passwordHash,
                Keys = keys,
            });
        }

        public async Task CreateOrganizationAccountAsync(string address, string passwordHash, Keys keys)
        {
            await SendAsync(new CreateOrganizationAccount
            {
                Address = address,
                PasswordHash = passwordHash,
                Keys = keys,
            });
        }

        /// <summary>
        /// Returns the key sets of the organization's users exactly as the server sends them.
        /// </summary>
        public IEnumerable<Keys> GetOrganizationUserKeys(string organizationId)
        {
            return Send(new GetOrganizationUserKeysRequest
            {
                OrgId = organizationId,
            });
        }

        public async Task<IEnumerable<Keys>> GetOrganizationUserKeysAsync(string organizationId)
        {
            return await SendAsync(new GetOrganizationUserKeysRequest
            {
                OrgId = organizationId,
            });
        }

        #endregion

        #region Public Key

        /// <summary>
        /// Sends the same request as LookupPublicKeyByKeyId and returns the same Key text.
        /// </summary>
        public string GetPublicKeyById(string keyId)
        {
            return Send(new GetPublicKeyByIdRequest
            {
                KeyId = keyId
            }).Key;
        }

        public async Task<string> GetPublicKeyByIdAsync(string keyId)
        {
            return (await SendAsync(new GetPublicKeyByIdRequest
            {
                KeyId = keyId
            })).Key;
        }

        public string GetPublicKeyByAddress(string address)
        {
            return Send(new GetPublicKeyByAddressRequest
            {
                Address = address
            }).Key;
        }

        public async Task<string> GetPublicKeyByAddressAsync(string address)
        {
            return (await SendAsync(new GetPublicKeyByAddressRequest
            {
                Address = address
            })).Key;
        }

        #endregion

        #region Update

        /// <summary>
        /// Passes channel, product code and version through unchanged and returns the server's
        /// response.
        /// </summary>
        public UpdateCheckResponse UpdateCheck(string updateChannel, string productCode, string productVersion)
        {
            return Send(new UpdateCheckRequest
            {
                UpdateChannel = updateChannel,
                ProductCode = productCode,
                ProductVersion = productVersion,
            });
        }

        public async Task<UpdateCheckResponse> UpdateCheckAsync(string updateChannel, string productCode, string productVersion)
        {
            return await SendAsync(new UpdateCheckRequest
            {
                UpdateChannel = updateChannel,
                ProductCode = productCode,
                ProductVersion = productVersion,
            });
        }

        #endregion

        #region Trusted Domains

        public IEnumerable<TrustedDomain> GetTrustedDomainsOfOrganization(string organizationId)
        {
            return Send(new GetTrustedDomainsOfOrganizationRequest
            {
                OrgId = organizationId,
            });
        }

        public async Task<IEnumerable<TrustedDomain>> GetTrustedDomainsOfOrganizationAsync(string organizationId)
        {
            return await SendAsync(new GetTrustedDomainsOfOrganizationRequest
            {
                OrgId = organizationId,
            });
        }

        #endregion

        #region User Key

        /// <summary>
        /// Fetches the user key, then checks the session's organization. With a current master
        /// public key, it makes sure the ring is locked by a password key wrapped for that master
        /// key; otherwise it reverts password-key protection to the plain password. If
        /// ReEncryptUserKey reports a change, the key is saved with UpdateUserKey before being
        /// returned. The returned object can differ from the server copy even when nothing is
        /// saved.
        /// </summary>
        public Keys GetKeys()
        {
            // Starts false and is combined with |=, so any true report from ReEncryptUserKey
            // triggers the save.
            var userkeyUpdated = false;

            var keysResponse = Send(new GetKeysRequest());
            var userKey = keysResponse.Keys;
            
            var sessionStatus = GetSessionStatus();
            if (!string.IsNullOrEmpty(sessionStatus.OrganizationId))
            {
                var masterPublicKeysResponse = GetCurrentMasterPublicKey(sessionStatus.OrganizationId);
                // This property pattern matches only a non-null response with both Fingerprint and
                // Key set; anything else falls to the no-master-key path.
                if (masterPublicKeysResponse is { Fingerprint: not null, Key : not null})
                {
                    // Loads the master ring and picks its encryption key, whose fingerprint
                    // ReEncryptUserKey compares with the one stored on the password key.
                    var masterRingPublicKey = PgpUtils.GetEncryptionKey(PgpUtils.LoadPublicKeyFromString(masterPublicKeysResponse.Key));
                    userkeyUpdated |= ReEncryptUserKey(Username, _password, userKey, masterRingPublicKey);
                }
                else
                {
                    userkeyUpdated |= ReEncryptUserKey(Username, _password, userKey, null); // We use no master key, at the moment...       
                }
            }
            else
            {
                userkeyUpdated |= ReEncryptUserKey(Username, _password, userKey, null); // We use no master key, at the moment...       
            }
            if (userkeyUpdated)
            {
                _log.LogDebug("Save updated user key for {Username}", Username);
                UpdateUserKey(userKey);
            }
            return userKey;
        }

        /// <summary>
        /// Awaitable twin of GetKeys with the same order of calls: keys, session status, master
        /// public key, then an optional save.
        /// </summary>
        public async Task<Keys> GetKeysAsync()
        {
            var userkeyUpdated = false;

            var keysResponse = await SendAsync(new GetKeysRequest());
            var userKey = keysResponse.Keys;
            
            var sessionStatus = await GetSessionStatusAsync();
            if (!string.IsNullOrEmpty(sessionStatus.OrganizationId))
            {
                var masterPublicKeysResponse = await GetCurrentMasterPublicKeyAsync(sessionStatus.OrganizationId);
                if (masterPublicKeysResponse is { Fingerprint: not null, Key : not null})
                {
                    var masterRingPublicKey = PgpUtils.GetEncryptionKey(PgpUtils.LoadPublicKeyFromString(masterPublicKeysResponse.Key));
                    userkeyUpdated |= ReEncryptUserKey(Username, _password, userKey, masterRingPublicKey);
                }
                else
                {
                    userkeyUpdated |= ReEncryptUserKey(Username, _password, userKey, null); // We use no master key, at the moment...       
                }
            }
            else
            {
                userkeyUpdated |= ReEncryptUserKey(Username, _password, userKey, null); // We use no master key, at the moment...       
            }
            if (userkeyUpdated)
            {
                _log.LogDebug("Save updated user key for {Username}", Username);
                await UpdateUserKeyAsync(userKey);
            }
            return userKey;
        }

        /// <summary>
        /// Returns the stored key without consulting the organization or re-encrypting anything,
        /// and never saves.
        /// </summary>
        public Keys GetKeysRaw()
        {
            return Send(new GetKeysRequest()).Keys;
        }

        public async Task<Keys> GetKeysRawAsync()
        {
            return (await SendAsync(new GetKeysRequest())).Keys;
        }

        /// <summary>
        /// Sends the secret ring, public ring and password key from userKey, but always as Version
        /// 1, whatever userKey.Version holds.
        /// </summary>
        public void UpdateUserKey(Keys userKey)
        {
            Send(new UpdateUserKeysRequest
            {
                PgpSecretKey = userKey.PgpSecretKey, 
                PgpPublicKey = userKey.PgpPublicKey, 
                PasswordKey  = userKey.PasswordKey, 
                Version      = 1
            });
        }

        public async Task UpdateUserKeyAsync(Keys userKey)
        {
            await SendAsync(new UpdateUserKeysRequest
            {
                PgpSecretKey = userKey.PgpSecretKey, 
                PgpPublicKey = userKey.PgpPublicKey, 
                PasswordKey  = userKey.PasswordKey, 
                Version      = 1
            });
        }

        /// <summary>
        /// Re-encrypt the user key
        /// </summary>
        /// <param name="username">Username </param>
        /// <param name="password">Users password</param>
        /// <param name="userKey">User key object from the server</param>
        /// <param name="masterPublicEncryptionKey">Public part of the organization master key - optional, If null the userkey isn't encrypted with any master key</param>
        /// <returns>True, if have to save the new user key (maybe password was changed on this device, maybe the master key was changed)</returns>
        private static bool ReEncryptUserKey(string username, string password, Keys userKey, PgpPublicKey masterPublicEncryptionKey)
        {
            _log.LogTrace("Re-encrypt user key for {Username}", username);

            // Only the master-key branch sets this. The no-master-key branch may change userKey in
            // memory, but it still reports false, so GetKeys returns the changed copy without
            // saving it.
            var saveUserKey = false;

            // Without a password key, the ring is locked with this plain password. Once a password
            // key is set up, the ring is locked with that derived string instead, and the master
            // private key can recover the string from its encrypted copy.
            var currentUserKeyPassword = password;
            if (masterPublicEncryptionKey == null)
            {
                _log.LogTrace("Use no master key");
                var oldPasswordKey = userKey.PasswordKey;
                if (oldPasswordKey != null)
                {
                    _log.LogDebug("Password key found, but no master key. Re-encrypt user key with user password and remove password key");
                    var passwordKey = FennedorKeyManagement.GetPasswordKey(username, password);
                    // Arguments run old then new: the ring is unlocked with the derived password
                    // key and re-locked with the plain password. Example: a key saved while the
                    // organization had a master key, read once no master key applies, ends up
                    // locked with the password and has PasswordKey null.
                    EncryptUserKeyWithNewPassword(userKey, passwordKey, currentUserKeyPassword);
                    userKey.PasswordKey = null;
                    
                    // Attention - we don't save - have to check if has access to the organization with the master password itself.
                }
            }
            else
            {
                var masterKeyFingerprint = PgpUtils.FingerprintToString(masterPublicEncryptionKey.GetFingerprint());
                
                _log.LogTrace("Use master key {Fingerprint}", masterKeyFingerprint);
                var oldPasswordKey = userKey.PasswordKey;
                // True when no password key exists, when it was wrapped for a different master
                // fingerprint, or when the key is still Version 0. Example: stored fingerprint A
                // with current master B gives true; A with A at Version 1 gives false, and nothing
                // changes.
                var missingOrNotCurrentPasswordKeySetup = oldPasswordKey == null ||
                                                          oldPasswordKey?.MasterKeyFingerprint != masterKeyFingerprint ||
                                                          userKey.Version == 0;
                if (missingOrNotCurrentPasswordKeySetup)
                {
                    var passwordKey = FennedorKeyManagement.GetPasswordKey(username, password);
                    // With no password key yet, the ring is taken as locked with the plain
                    // password and is re-locked with the derived password key. With an existing
                    // password key, the ring is left as it is.
                    if (oldPasswordKey == null)
                    {
                        _log.LogDebug("No password key found. Re-encrypt user key with password key");
                        EncryptUserKeyWithNewPassword(userKey, currentUserKeyPassword, passwordKey);
                        saveUserKey = true;
                    }

                    // Also true whenever oldPasswordKey is null, because null differs from any
                    // fingerprint, so a first-time setup both re-locks the ring and wraps the
                    // password key. The wrapped value is stored together with the fingerprint it
                    // was made for, and Version becomes 1 so the Version 0 check stops firing.
                    if (oldPasswordKey?.MasterKeyFingerprint != masterKeyFingerprint || 
                        userKey.Version == 0)
                    {
                        _log.LogDebug("New master key found. Re-encrypt password key with new master key");
                        var encryptedPasswordKey = FennedorEncryptionHelper.EncryptString(passwordKey, masterPublicEncryptionKey);
                        userKey.PasswordKey = new PasswordKey
                        {
                            EncryptedPasswordKey = encryptedPasswordKey,
                            MasterKeyFingerprint = masterKeyFingerprint
                        };
                        userKey.Version = 1;
                        saveUserKey = true;
                    }
                }
            }

            return saveUserKey;
        }
        /// <summary>
        /// Loads the stored secret ring and copies it under newPassword in place of oldPassword
        /// with AES-256. It then writes the serialized result back into userKey; nothing is sent to
        /// the server here.
        /// </summary>
        private static void EncryptUserKeyWithNewPassword(Keys userKey, string oldPassword, string newPassword)
        {
            var userKeyRing = PgpUtils.LoadSecretKeyFromString(userKey.PgpSecretKey);
            userKeyRing = PgpKeyUtils.CopySecretKeyRingWithNewPassword(userKeyRing, oldPassword, newPassword, SymmetricKeyAlgorithmTag.Aes256);
            userKey.PgpSecretKey = PgpUtils.SaveSecretKeyToString(userKeyRing);
        }

        #endregion
    }
}

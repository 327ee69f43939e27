// Stand-in for the FENNEDOR cloud API: its data, in memory, with the organizations and product
// versions of the data file given at start.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Fennedor.Client;
using Solterix.Pgp;

namespace FennedorServer
{
    public class ServerData
    {
        public List<OrganizationData> Organizations { get; set; } = new List<OrganizationData>();
        public List<ProductVersion> Products { get; set; } = new List<ProductVersion>();
    }

    public class OrganizationData
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public License License { get; set; }
        /// <summary>The current master key pair; Fingerprint is filled in from the public key.</summary>
        public Keys MasterKeys { get; set; }
        /// <summary>Name is the member's address.</summary>
        public List<OrganizationMember> Members { get; set; } = new List<OrganizationMember>();
        public List<TrustedDomain> TrustedDomains { get; set; } = new List<TrustedDomain>();
    }

    public class ProductVersion
    {
        public string ProductCode { get; set; }
        public string UpdateChannel { get; set; }
        public string Version { get; set; }
        public string InstallerSource { get; set; }
    }

    public class Account
    {
        public string Address { get; set; }
        public string PasswordHash { get; set; }
        public Keys Keys { get; set; }
        public string OrgId { get; set; }
    }

    public class StoredMail
    {
        public MailboxItem Item { get; set; }
        public bool InInbox { get; set; }
        public byte[] Data { get; set; }
    }

    public class Store
    {
        public static Store Current { get; } = new Store();

        private readonly object _lock = new object();
        private readonly Dictionary<string, Account> _accounts = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, string> _addressByKeyId = new Dictionary<string, string>();
        private readonly Dictionary<string, string> _registrationPins = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly List<StoredMail> _mails = new List<StoredMail>();

        public ServerData Data { get; private set; } = new ServerData();

        public void Load(ServerData data)
        {
            Data = data ?? new ServerData();
            foreach (var masterKeys in Data.Organizations.Select(x => x.MasterKeys).Where(x => x != null))
            {
                var encryptionKey = PgpUtils.GetEncryptionKey(PgpUtils.LoadPublicKeyFromString(masterKeys.PgpPublicKey));
                masterKeys.Fingerprint = PgpUtils.FingerprintToString(encryptionKey.GetFingerprint());
            }
        }

        public Account FindAccount(string address)
        {
            lock (_lock)
            {
                return address != null && _accounts.TryGetValue(address, out var account) ? account : null;
            }
        }

        public Account FindAccountByKeyId(string keyId)
        {
            lock (_lock)
            {
                return keyId != null && _addressByKeyId.TryGetValue(keyId.ToUpper(), out var address) ? _accounts[address] : null;
            }
        }

        public OrganizationData FindOrganization(string orgId) => Data.Organizations.FirstOrDefault(x => x.Id == orgId);

        public OrganizationData FindOrganizationOf(string address) =>
            Data.Organizations.FirstOrDefault(x => x.Members.Any(m => string.Equals(m.Name, address, StringComparison.OrdinalIgnoreCase)));

        public string Register(string address)
        {
            var pin = RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6");
            lock (_lock)
            {
                _registrationPins[address] = pin;
            }
            return pin;
        }

        /// <summary>Gives the address that the PIN was sent to.</summary>
        public string ValidateRegistration(string pin)
        {
            lock (_lock)
            {
                var registration = _registrationPins.FirstOrDefault(x => x.Value == pin);
                return registration.Key ?? throw new ArgumentException("Invalid registration verifier");
            }
        }

        public void CreateAccount(string address, string pin, string passwordHash, Keys keys)
        {
            lock (_lock)
            {
                if (!_registrationPins.TryGetValue(address, out var expected) || expected != pin)
                {
                    throw new ArgumentException("Invalid registration verifier");
                }
                _registrationPins.Remove(address);
            }
            AddAccount(address, passwordHash, keys, FindOrganizationOf(address)?.Id);
        }

        public void AddAccount(string address, string passwordHash, Keys keys, string orgId)
        {
            lock (_lock)
            {
                if (_accounts.ContainsKey(address))
                {
                    throw new ArgumentException($"Account {address} exists already");
                }
                var account = new Account { Address = address, PasswordHash = passwordHash, OrgId = orgId };
                _accounts[address] = account;
                SetKeys(account, keys);
            }
        }

        public void UpdateKeys(Account account, Keys keys)
        {
            lock (_lock)
            {
                SetKeys(account, keys);
            }
        }

        /// <summary>Indexes the key ids of the account's public key.</summary>
        private void SetKeys(Account account, Keys keys)
        {
            var publicKeyRing = PgpUtils.LoadPublicKeyFromString(keys.PgpPublicKey);
            keys.KeyIds = publicKeyRing.GetPublicKeys().Select(x => PgpUtils.KeyIdToString(x.KeyId)).ToList();
            keys.UserId = account.Address;
            keys.OrgId = account.OrgId;
            account.Keys = keys;
            foreach (var keyId in keys.KeyIds)
            {
                _addressByKeyId[keyId] = account.Address;
            }
        }

        public IEnumerable<Account> GetAccountsOf(string orgId)
        {
            lock (_lock)
            {
                return _accounts.Values.Where(x => x.OrgId == orgId).ToList();
            }
        }

        public void SendMail(string sender, List<string> recipients, string subject, byte[] data)
        {
            lock (_lock)
            {
                foreach (var owner in recipients.Prepend(sender))
                {
                    _mails.Add(new StoredMail
                    {
                        InInbox = owner != sender,
                        Data = data,
                        Item = new MailboxItem
                        {
                            Id = Guid.NewGuid().ToString("N"),
                            Owner = owner,
                            Sender = sender,
                            Recipients = recipients,
                            Subject = subject,
                            CreatedAt = DateTime.UtcNow,
                            LastTimeProcessed = DateTime.UtcNow,
                            Size = data.Length,
                        },
                    });
                }
            }
        }

        /// <summary>Pages start at 0, no page size gives all rows; the filter matches sender or subject.</summary>
        public PagingResponse<MailboxItem> GetMailbox(string owner, bool inbox, PagingRequest request)
        {
            lock (_lock)
            {
                var items = _mails.Where(x => x.InInbox == inbox && IsOwner(x, owner)).Select(x => x.Item)
                    .Where(x => string.IsNullOrEmpty(request.Filter) ||
                                x.Sender.Contains(request.Filter, StringComparison.OrdinalIgnoreCase) ||
                                (x.Subject ?? "").Contains(request.Filter, StringComparison.OrdinalIgnoreCase))
                    .OrderByDescending(x => x.CreatedAt)
                    .ToList();
                var rows = items.AsEnumerable();
                if (request.RowsPerPage > 0)
                {
                    rows = rows.Skip((request.Page ?? 0) * request.RowsPerPage.Value).Take(request.RowsPerPage.Value);
                }
                return new PagingResponse<MailboxItem> { Rows = rows.ToList(), TotalRows = items.Count };
            }
        }

        public byte[] GetMail(string owner, string id) => FindMail(owner, id).Data;

        public void DeleteMail(string owner, string id)
        {
            lock (_lock)
            {
                _mails.Remove(FindMail(owner, id));
            }
        }

        private StoredMail FindMail(string owner, string id)
        {
            lock (_lock)
            {
                return _mails.FirstOrDefault(x => x.Item.Id == id && IsOwner(x, owner)) ?? throw new KeyNotFoundException($"Mail {id} not found");
            }
        }

        private static bool IsOwner(StoredMail mail, string owner) => string.Equals(mail.Item.Owner, owner, StringComparison.OrdinalIgnoreCase);
    }
}

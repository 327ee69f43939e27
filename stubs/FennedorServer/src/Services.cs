// Stand-in for the FENNEDOR cloud API: the services behind the routes that FennedorClient calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Fennedor.Client;
using ServiceStack;
using ServiceStack.Auth;

namespace FennedorServer
{
    public class FennedorService : Service
    {
        /// <summary>The account that signed in with this request's session.</summary>
        protected Account CurrentAccount => Store.Current.FindAccount(SessionAs<AuthUserSession>().UserAuthName)
            ?? throw new UnauthorizedAccessException("Not signed in");

        /// <summary>The caller's own organization; no other is answered.</summary>
        protected OrganizationData OwnOrganization(string orgId)
        {
            var account = CurrentAccount;
            if (account.OrgId == null || (orgId != null && orgId != account.OrgId))
            {
                throw new UnauthorizedAccessException("Not a member of the organization");
            }
            return Store.Current.FindOrganization(account.OrgId);
        }
    }

    public class AccountService : FennedorService
    {
        public object Any(GetSessionStatusRequest request)
        {
            var session = SessionAs<AuthUserSession>();
            var account = session.IsAuthenticated ? Store.Current.FindAccount(session.UserAuthName) : null;
            return new GetSessionStatusResponse
            {
                Authenticated = account != null,
                Address = account?.Address,
                OrganizationId = account?.OrgId,
            };
        }

        public object Any(RegisterAddressRequest request)
        {
            var pin = Store.Current.Register(request.Address);
            Console.WriteLine($"Registration PIN for {request.Address}: {pin}");
            return new RegisterAddressResponse { RegistrationPin = pin };
        }

        public object Any(ValidateRegistrationVerifierRequest request)
        {
            var address = Store.Current.ValidateRegistration(request.RegistrationVerifier);
            return new ValidateRegistrationVerifierResponse
            {
                Address = address,
                OrgPublicMasterKey = Store.Current.FindOrganizationOf(address)?.MasterKeys?.PgpPublicKey,
            };
        }

        public void Any(CreateAccountRequest request)
        {
            Store.Current.CreateAccount(request.Address, request.RegistrationVerifier, request.PasswordHash, request.Keys);
        }

        [Authenticate]
        public object Any(GetKeysRequest request)
        {
            return new GetKeysResponse { Keys = CurrentAccount.Keys };
        }

        [Authenticate]
        public void Any(UpdateUserKeysRequest request)
        {
            Store.Current.UpdateKeys(CurrentAccount, request.ConvertTo<Keys>());
        }

        public object Any(GetPublicKeyByIdRequest request)
        {
            return new GetPublicKeyResponse { Key = Store.Current.FindAccountByKeyId(request.KeyId)?.Keys.PgpPublicKey };
        }

        public object Any(GetPublicKeyByAddressRequest request)
        {
            return new GetPublicKeyResponse { Key = Store.Current.FindAccount(request.Address)?.Keys.PgpPublicKey };
        }

        public object Any(UpdateCheckRequest request)
        {
            var product = Store.Current.Data.Products.FirstOrDefault(x => x.ProductCode == request.ProductCode && x.UpdateChannel == request.UpdateChannel);
            var available = product != null && Version.Parse(product.Version) > Version.Parse(request.ProductVersion);
            return new UpdateCheckResponse
            {
                UpdateAvailable = available,
                ProductCode = request.ProductCode,
                ProdcutVersion = product?.Version,
                InstallerSource = available ? product.InstallerSource : null,
            };
        }
    }

    [Authenticate]
    public class MailboxService : FennedorService
    {
        private class MailMetaData
        {
            public List<string> Recipients { get; set; }
            public string Subject { get; set; }
        }

        public void Any(SendSecureMailRequest request)
        {
            var metaData = request.MetaData.FromJson<MailMetaData>();
            using var data = new MemoryStream();
            Request.Files[0].InputStream.CopyTo(data);
            Store.Current.SendMail(CurrentAccount.Address, metaData.Recipients, metaData.Subject, data.ToArray());
        }

        public object Any(GetInboxRequest request) => Store.Current.GetMailbox(CurrentAccount.Address, true, request);

        public object Any(GetOutboxRequest request) => Store.Current.GetMailbox(CurrentAccount.Address, false, request);

        public object Any(GetMailRequest request) => Store.Current.GetMail(CurrentAccount.Address, request.Id);

        public void Any(DeleteMailRequest request) => Store.Current.DeleteMail(CurrentAccount.Address, request.Id);
    }

    [Authenticate]
    public class OrganizationService : FennedorService
    {
        public object Any(GetCurrentMasterPublicKeyRequest request)
        {
            var masterKeys = OwnOrganization(request.OrgId).MasterKeys;
            return new GetCurrentMasterPublicKeyResponse { Key = masterKeys?.PgpPublicKey, Fingerprint = masterKeys?.Fingerprint };
        }

        public object Any(GetCurrentMasterKeysRequest request) => OwnOrganization(request.OrgId).MasterKeys;

        public object Any(GetOrganizationRequest request)
        {
            var organization = OwnOrganization(request.Id);
            return new GetOrganizationResponse
            {
                Name = organization.Name,
                Roles = FindMember(organization, CurrentAccount.Address)?.Roles ?? new List<string>(),
                License = organization.License,
            };
        }

        public object Any(GetOrganizationMembersRequest request)
        {
            var members = OwnOrganization(request.Id).Members;
            foreach (var member in members)
            {
                member.RegistrationPending = Store.Current.FindAccount(member.Name) == null;
            }
            return new PagingResponse<OrganizationMember> { Rows = members, TotalRows = members.Count };
        }

        /// <summary>Creates the account in the caller's organization, which the member list must name.</summary>
        public void Any(CreateOrganizationAccount request)
        {
            var organization = OwnOrganization(request.OrganizationId);
            if (FindMember(organization, request.Address) == null)
            {
                throw new ArgumentException($"{request.Address} is no member of the organization");
            }
            Store.Current.AddAccount(request.Address, request.PasswordHash, request.Keys, organization.Id);
        }

        public object Any(GetOrganizationUserKeysRequest request) =>
            Store.Current.GetAccountsOf(OwnOrganization(request.OrgId).Id).Select(x => x.Keys).ToList();

        public object Any(GetTrustedDomainsOfOrganizationRequest request) => OwnOrganization(request.OrgId).TrustedDomains;

        private static OrganizationMember FindMember(OrganizationData organization, string address) =>
            organization.Members.FirstOrDefault(x => string.Equals(x.Name, address, StringComparison.OrdinalIgnoreCase));
    }
}

// Stand-in for the FENNEDOR cloud API: the ServiceStack host with credential sign-in by password hash.
using System.Threading;
using System.Threading.Tasks;
using ServiceStack;
using ServiceStack.Auth;

namespace FennedorServer
{
    public class AppHost : AppHostBase
    {
        public AppHost() : base("FennedorServer", typeof(AppHost).Assembly)
        {
        }

        public override void Configure(Funq.Container container)
        {
            Plugins.Add(new AuthFeature(() => new AuthUserSession(), new IAuthProvider[] { new PasswordHashAuthProvider() }));
        }
    }

    /// <summary>
    /// Clients send the password hash as the password; it is compared with the hash the account was created with.
    /// </summary>
    public class PasswordHashAuthProvider : CredentialsAuthProvider
    {
        public override Task<bool> TryAuthenticateAsync(IServiceBase authService, string userName, string password, CancellationToken token = new CancellationToken())
        {
            var account = Store.Current.FindAccount(userName);
            return Task.FromResult(account != null && account.PasswordHash == password);
        }
    }
}

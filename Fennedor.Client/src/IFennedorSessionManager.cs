using System.Collections.Generic;
using System.Threading.Tasks;
using Fennedor.Common;

namespace Fennedor.Client
{
    /// <summary>
    /// Keeps one FENNEDOR client session per user name, and gives the keys of their accounts to
    /// the decoder.
    /// </summary>
    public interface IFennedorSessionManager : IFennedorKeyProvider
    {
        IEnumerable<FennedorClient> Sessions { get; }

        FennedorClient GetSession(string username);

        FennedorClient CreateSession(string username);

        void AddSession(string username, FennedorClient session);

        void RemoveSession(string username);

        /// <summary>
        /// A new client that belongs to no user yet, for registration.
        /// </summary>
        FennedorClient GetFennedorClient();

        /// <summary>
        /// Whether a signed-in account holds the private key of one of the given key ids.
        /// </summary>
        Task<bool> HasPrivateKey(IEnumerable<string> keyIds);
    }
}

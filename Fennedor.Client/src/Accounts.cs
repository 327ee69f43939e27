/*
 * Backend account administration contracts. They grant permissions, roles or backend permissions
 * to a user address, open a customer-management session from a token, and add a customer manager
 * to a partner. Each declares EmptyResponse as its result.
 */
using ServiceStack;
using System.Security.Cryptography;
using System.Collections.Generic;

namespace Fennedor.Client
{
    [Route("/backend/accounts/permissions", "POST")]
    public class AddAnyPermission : IReturn<EmptyResponse>
    {
        /// <summary>
        /// Starting with an empty list means a request sent without permissions serializes an empty
        /// array instead of null.
        /// </summary>
        public AddAnyPermission()
        {
            this.Permissions = new List<string>();
        }

        public virtual string UserAddress { get; set; }

        public virtual List<string> Permissions { get; set; }
    }

    [Route("/backend/accounts/roles", "POST")]
    public class AddAnyRole : IReturn<EmptyResponse>
    {
        public AddAnyRole()
        {
            this.Roles = new List<string>();
        }

        public virtual string UserAddress { get; set; }

        public virtual List<string> Roles { get; set; }
    }

    [Route("/backend/accounts/backendpermissions", "POST")]
    public class AddBackendPermissions : IReturn<EmptyResponse>
    {
        public AddBackendPermissions()
        {
            this.Permissions = new List<string>();
        }

        public virtual string UserAddress { get; set; }

        public virtual List<string> Permissions { get; set; }
    }

    /// <summary>
    /// Token is bound from the URL path, so this GET carries no body and the session is opened just
    /// by fetching the route.
    /// </summary>
    [Route("/customer-management/session/{Token}", "GET")]
    public class CreateCustomerManagementSession
    : IReturn<EmptyResponse>
    {
        public virtual string Token { get; set; }
    }

    /// <summary>
    /// PartnerId comes from the path, and UserAddress is not in the route template, so it travels
    /// in the PUT body.
    /// </summary>
    [Route("/partner/{PartnerId}/customer-managers", "PUT")]
    public class AddCustomerManager : IReturn<EmptyResponse>
    {
        public virtual string PartnerId { get; set; }
        public virtual string UserAddress { get; set; }
    }
}

/*
 * Backend DELETE that removes the listed backend permissions from account UserAddress.
 */
using ServiceStack;
using System.Collections.Generic;

namespace Fennedor.Client
{
    [Route("/backend/accounts/backendpermissions", "DELETE")]
    public class RemoveBackendPermissions : IReturn<EmptyResponse>
    {
        /// <summary>
        /// Permissions starts empty, so entries can be added without a null check.
        /// </summary>
        public RemoveBackendPermissions()
        {
            Permissions=new List<string>();
        }
        public virtual string UserAddress { get; set; }
        public virtual List<string> Permissions { get; set; }
    }
}

/*
 * Backend DELETE that removes the listed permissions from account UserAddress.
 */
using ServiceStack;
using System.Collections.Generic;

namespace Fennedor.Client
{
    [Route("/backend/accounts/permissions", "DELETE")]
    public class RemoveAnyPermission : IReturn<EmptyResponse>
    {
        /// <summary>
        /// Permissions starts empty, so entries can be added directly.
        /// </summary>
        public RemoveAnyPermission()
        {
            Permissions=new List<string>();
        }
        public virtual string UserAddress { get; set; }
        public virtual List<string> Permissions { get; set; }
    }
}

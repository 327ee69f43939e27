/*
 * Backend DELETE that removes the listed roles from account UserAddress.
 */
using ServiceStack;
using System.Collections.Generic;

namespace Fennedor.Client
{
    [Route("/backend/accounts/roles", "DELETE")]
    public class RemoveAnyRole : IReturn<EmptyResponse>
    {
        /// <summary>
        /// Roles starts empty, so entries can be added directly.
        /// </summary>
        public RemoveAnyRole()
        {
            Roles=new List<string>();
        }
        public virtual string UserAddress { get; set; }
        public virtual List<string> Roles { get; set; }
    }
}

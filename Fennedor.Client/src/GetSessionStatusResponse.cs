/*
 * Describes the caller's session: authentication and two-factor flags, address, session secret,
 * organization and partner flag, environment, roles, permissions, license type and language.
 */
using System.Collections.Generic;

namespace Fennedor.Client
{
    public class GetSessionStatusResponse
    {
        /// <summary>
        /// Both lists start empty, so a freshly constructed response exposes empty lists instead of
        /// null Roles or Permissions.
        /// </summary>
        public GetSessionStatusResponse()
        {
            Roles=new List<string>();
            Permissions=new List<string>();
        }
        public virtual bool Authenticated { get; set; }
        public virtual bool TwoFactorAuthenticated { get; set; }
        public virtual string Address { get; set; }
        public virtual string SessionSecret { get; set; }
        public virtual string OrganizationId { get; set; }
        public virtual bool OrgIsPartner { get; set; }
        public virtual string Environment { get; set; }
        public virtual List<string> Roles { get; set; }
        public virtual List<string> Permissions { get; set; }
        public virtual string LicenseType { get; set; }
        public virtual string Language { get; set; }
    }
}

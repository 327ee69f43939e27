/*
 * Organization contracts. They create and read organizations, with a backend variant that adds
 * reseller and commission beneficiary names, and accept invitations or delete a profile. They also
 * manage trusted domains and the domain users not yet in the organization, and handle members by
 * deleting, creating, licensing or granting permissions. Most routes take the organization id from
 * the path. Other fields go in the body on POST and in the query string on GET or DELETE.
 */
using System.Collections.Generic;

using ServiceStack;

namespace Fennedor.Client
{
    /// <summary>
    /// Inherits Organization, so the new organization's fields form the body, and the result is
    /// typed as an Organization.
    /// </summary>
    [Route("/organization", "POST")]
    public class CreateOrganizationRequest : Organization, IReturn<Organization>
    {
    }

    [Route("/organization/{Id}/details", "GET")]
    public class GetOrganizationDetailsRequest : IReturn<Organization>
    {
        public virtual string Id { get; set; }
    }

    /// <summary>
    /// Extends Organization with two display names and a ResponseStatus; the backend details
    /// request below declares it as its result.
    /// </summary>
    public class GetOrganizationDetailsBackendResponse : Organization
    {
        public virtual string ResellerName { get; set; }

        public virtual string CommissionBenificaryName { get; set; }

        public virtual ResponseStatus ResponseStatus { get; set; }
    }

    [Route("/backend/organization/{Id}/details", "GET")]
    public class GetOrganizationDetailsBackendRequest : IReturn<GetOrganizationDetailsBackendResponse>
    {
        public virtual string Id { get; set; }
    }

    [Route("/organization/invitation-accept", "POST")]
    public class AcceptInvitationRequest : IReturnVoid
    {
        public virtual string Token { get; set; }
    }

    [Route("/organization/{OrgId}/profile", "DELETE")]
    public class DeleteOrganizationProfile : IReturnVoid
    {
        public virtual string OrgId { get; set; }
    }

    /// <summary>
    /// The domain fields come from TrustedDomain, and OrgId is added to bind the path placeholder.
    /// </summary>
    [Route("/organization/{OrgId}/trusteddomains", "POST")]
    public class AddTrustedDomainRequest : TrustedDomain, IReturn<AddTrustedDomainResponse>
    {
        public virtual string OrgId { get; set; }
    }

    public class AddTrustedDomainResponse
        : TrustedDomain
    {
        public virtual int DomainUsersNotInOrganization { get; set; }
    }

    [Route("/organization/{OrgId}/trusteddomains/unassigned-users", "GET")]
    public class GetDomainUsersNotInOrganizationRequest : PagingRequest, IReturn<PagingResponse<GetDomainUsersNotInOrganizationResponse>>
    {
        public virtual string OrgId { get; set; }

        public virtual string Domain { get; set; }
    }

    public class GetDomainUsersNotInOrganizationResponse
    {
        public virtual string Username { get; set; }

        public virtual bool CanBeAssigned { get; set; }
    }

    /// <summary>
    /// OrgId comes from the path, while Domain and UserAddress travel in the POST body.
    /// </summary>
    [Route("/organization/{OrgId}/trusteddomains/assign-user", "POST")]
    public class AddDomainUserToOrganizationRequest : IReturnVoid
    {
        public virtual string OrgId { get; set; }

        public virtual string Domain { get; set; }

        public virtual string UserAddress { get; set; }
    }

    /// <summary>
    /// This is a DELETE; EmailAddress and TrustedDomain go in the query and pick out the member.
    /// </summary>
    [Route("/organization/{OrgId}/members/delete", "DELETE")]
    public class DeleteOrganizationAccount : IReturnVoid
    {
        public virtual string OrgId { get; set; }

        public virtual string EmailAddress { get; set; }

        public virtual string TrustedDomain { get; set; }
    }

    /// <summary>
    /// The placeholder here is OrganizationId, not OrgId as in most routes in this file, so the
    /// property must keep that exact name for path binding.
    /// </summary>
    [Route("/organization/{OrganizationId}/members/create-account", "POST")]
    public class CreateOrganizationAccount : IReturnVoid
    {
        public virtual string Address { get; set; }

        public virtual string PasswordHash { get; set; }

        public virtual Keys Keys { get; set; }

        public virtual string OrganizationId { get; set; }
    }

    [Route("/organization/{OrgId}/members/pending", "POST")]
    public class AssignLicenseToPendingUserRequest : IReturnVoid
    {
        public virtual string OrgId { get; set; }

        public virtual string UserAddress { get; set; }
    }

    [Route("/organization/{OrganizationId}/members/permissions", "POST")]
    public class AssignOrganizationUserPermissions : IReturn<EmptyResponse>
    {
        /// <summary>
        /// Starting with an empty list means a request sent without permissions serializes an empty
        /// array instead of null.
        /// </summary>
        public AssignOrganizationUserPermissions()
        {
            this.Permissions = new List<string>();
        }

        public virtual string OrganizationId { get; set; }

        public virtual string UserAddress { get; set; }

        public virtual List<string> Permissions { get; set; }
    }
}

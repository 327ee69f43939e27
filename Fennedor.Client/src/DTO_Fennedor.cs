/*
 * Declares the request and response messages a ServiceStack typed client uses to call a remote
 * service, plus the data classes those messages carry. Each request class binds a URL template and
 * an HTTP verb through a Route attribute. Properties named in the template fill its placeholders,
 * and the rest travel in the body for POST and PUT or in the query string for GET and DELETE.
 * IReturn<T> tells the client which type to deserialize the reply into, while IReturnVoid marks
 * calls with no reply body. Several requests inherit a data class, so its fields are sent flat
 * beside the route id. Every class is partial with virtual properties, and the only logic is
 * constructors that start lists empty.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using ServiceStack;

namespace Fennedor.Client
{
    [Route("/organization/{OrgId}/profile", "POST")]
    public partial class SetOrganizationProfileRequest
        : OrganizationProfile, IReturnVoid
    {
        /// <summary>
        /// ServiceStack fills the {OrgId} route placeholder from the property of the same name. The
        /// profile fields travel in the POST body.
        /// </summary>
        public virtual string OrgId { get; set; }
    }

    [Route("/backend/partners/requests/{OrganizationId}/partner-status", "POST")]
    public partial class SetPartnerStatus
        : IReturn<EmptyResponse>
    {
        /// <summary>
        /// Fills the {OrganizationId} placeholder. Unlike the IReturnVoid requests,
        /// IReturn&lt;EmptyResponse&gt; makes the typed client read the reply into ServiceStack's
        /// EmptyResponse, which can carry error status.
        /// </summary>
        public virtual string OrganizationId { get; set; }
        /// <summary>
        /// Not named in the route, so this flag goes in the POST body.
        /// </summary>
        public virtual bool Status { get; set; }
    }

    [Route("/backend/partners/requests/{OrganizationId}/status-comment", "POST")]
    public partial class SetPartnerStatusRequestComment
        : IReturn<EmptyResponse>
    {
        /// <summary>
        /// This value fills the {OrganizationId} placeholder in the URL.
        /// </summary>
        public virtual string OrganizationId { get; set; }
        /// <summary>
        /// Not named in the route template, so the comment text travels in the POST body.
        /// </summary>
        public virtual string StatusComment { get; set; }
    }

    [Route("/organization/{OrganizationId}/reseller", "POST")]
    public partial class SetResellerStatus
        : IReturn<EmptyResponse>
    {
        /// <summary>
        /// SetResellerStatus and SetResellerStatusBackend carry the same two fields. Only the URL
        /// differs: this one posts under /organization, the other under /backend/organization.
        /// </summary>
        public virtual string OrganizationId { get; set; }
        public virtual string ResellerId { get; set; }
    }

    [Route("/backend/organization/{OrganizationId}/reseller", "POST")]
    public partial class SetResellerStatusBackend
        : IReturn<EmptyResponse>
    {
        /// <summary>
        /// Same payload as SetResellerStatus. Picking this class picks the /backend endpoint, since
        /// the route attribute is the only difference.
        /// </summary>
        public virtual string OrganizationId { get; set; }
        public virtual string ResellerId { get; set; }
    }

    [Route("/organization/{OrgId}/members/password-reset", "POST")]
    public partial class TriggerPasswordResetRequestRequest
        : IReturnVoid
    {
        /// <summary>
        /// Fills {OrgId} in the path. UserAddress and Keys go in the POST body, and Keys is sent as
        /// a nested object rather than flattened as in requests that inherit Keys.
        /// </summary>
        public virtual string OrgId { get; set; }
        public virtual string UserAddress { get; set; }
        public virtual Keys Keys { get; set; }
    }

    [Route("/organization/{OrganizationId}/members/permissions", "DELETE")]
    public partial class UnassignOrganizationUserPermissions
        : IReturn<EmptyResponse>
    {
        /// <summary>
        /// A new instance starts with an empty list rather than null, so callers can Add straight
        /// away. A deserializer or a caller can still set it to null.
        /// </summary>
        public UnassignOrganizationUserPermissions()
        {
            Permissions = new List<string>{};
        }
        /// <summary>
        /// DELETE requests carry no body in ServiceStack's typed clients, so UserAddress and
        /// Permissions are sent in the query string after the filled path.
        /// </summary>
        public virtual string OrganizationId { get; set; }
        public virtual string UserAddress { get; set; }
        public virtual List<string> Permissions { get; set; }
    }

    [Route("/push-notification/unregister", "POST")]
    public partial class UnregisterPushNotificationTokenRequest
        : IReturnVoid
    {
        public UnregisterPushNotificationTokenRequest()
        {
            // Starting empty means the body carries an empty list instead of leaving the field
            // out. ServiceStack's JSON serializer skips null properties by default.
            Accounts = new List<PushNotificationAccount>{};
        }
        public virtual string AppName { get; set; }
        public virtual string ServiceType { get; set; }
        public virtual string Token { get; set; }
        public virtual List<PushNotificationAccount> Accounts { get; set; }
    }

    [Route("/payment/articles", "PUT")]
    public partial class UpdateArticleRequest
        : Article, IReturnVoid
    {
    }

    [Route("/update/check", "POST")]
    public partial class UpdateCheckRequest
        : IReturn<UpdateCheckResponse>
    {
        /// <summary>
        /// The route has no placeholders, so all three fields travel in the POST body.
        /// </summary>
        public virtual string UpdateChannel { get; set; }
        public virtual string ProductCode { get; set; }
        public virtual string ProductVersion { get; set; }
    }

    public partial class UpdateCheckResponse
    {
        /// <summary>
        /// The other three fields describe the offered update, and nothing in this class requires
        /// them to be filled when this flag is false.
        /// </summary>
        public virtual bool UpdateAvailable { get; set; }
        public virtual string ProductCode { get; set; }
        public virtual string ProdcutVersion { get; set; }
        public virtual string InstallerSource { get; set; }
    }

    [Route("/backend/partners/commission/{CommissionEntryId}/percentage", "PUT")]
    public partial class UpdateCommissionPercentage
        : IReturn<EmptyResponse>
    {
        /// <summary>
        /// Fills {CommissionEntryId}. Percentage goes in the PUT body as a whole number, and
        /// nothing in this class limits it to the range 0 to 100.
        /// </summary>
        public virtual string CommissionEntryId { get; set; }
        public virtual int Percentage { get; set; }
    }

    [Route("/backend/partners/{PartnerId}/CommissionPercentage", "PUT")]
    public partial class UpdateCommissionPercentageOfOrg
        : IReturn<EmptyResponse>
    {
        /// <summary>
        /// Same Percentage payload as UpdateCommissionPercentage, but it is keyed by {PartnerId}
        /// rather than by a single commission entry id.
        /// </summary>
        public virtual string PartnerId { get; set; }
        public virtual int Percentage { get; set; }
    }

    [Route("/organization/{Id}", "PUT")]
    public partial class UpdateOrganizationRequest
        : Organization, IReturnVoid
    {
        /// <summary>
        /// Organization also declares Id, so this property hides it. Code holding the object
        /// through an Organization reference reads and writes the base Id, which is a separate
        /// value.
        /// </summary>
        public virtual string Id { get; set; }
    }

    [Route("/account/keys", "PUT")]
    public partial class UpdateUserKeysRequest
        : Keys, IReturnVoid
    {
    }

    [Route("/organization/invitation-validate", "POST")]
    public partial class ValidateOrganizationInvitationRequest
        : IReturn<ValidateOrganizationInvitationResponse>
    {
        /// <summary>
        /// No placeholder in the route, so the token travels in the POST body.
        /// </summary>
        public virtual string Token { get; set; }
    }

    public partial class ValidateOrganizationInvitationResponse
    {
        /// <summary>
        /// A plain string, not the Organization class used elsewhere in this namespace.
        /// </summary>
        public virtual string Organization { get; set; }
    }

    [Route("/registration/validate", "POST")]
    public partial class ValidateRegistrationVerifierRequest
        : IReturn<ValidateRegistrationVerifierResponse>
    {
        public virtual string RegistrationVerifier { get; set; }
    }

    public partial class ValidateRegistrationVerifierResponse
    {
        public virtual string Address { get; set; }
        public virtual string OrgPublicMasterKey { get; set; }
    }

    [Route("/payment/validate-vat-id", "POST")]
    public partial class ValidateVatIdRequest
        : IReturn<ValidateVatIdResponse>
    {
        /// <summary>
        /// The route has no placeholder, so the VAT id goes in the POST body.
        /// </summary>
        public virtual string VatId { get; set; }
    }

    public partial class ValidateVatIdResponse
    {
        /// <summary>
        /// The three fields are set independently. Nothing here ties an ErrorCode value to IsValid.
        /// </summary>
        public virtual bool IsValid { get; set; }
        public virtual int ErrorCode { get; set; }
        public virtual string ErrorMessage { get; set; }
    }

    public partial class CompiledNotification
    {
        /// <summary>
        /// GetUserNotificationRequest returns this shape directly, and the three paging
        /// notification requests return it as page items. Type is a string here, while
        /// NotificationInfo.Type uses the NotificationType enum.
        /// </summary>
        public virtual string Id { get; set; }
        public virtual string Subject { get; set; }
        public virtual string Text { get; set; }
        public virtual string Type { get; set; }
        public virtual DateTime Published { get; set; }
    }

    [Route("/notifications/broadcast", "GET")]
    public partial class GetBroadcastNotificationsRequest
        : PagingRequest, IReturn<PagingResponse<CompiledNotification>>
    {
    }

    [Route("/notifications/{Id}", "GET")]
    public partial class GetUserNotificationRequest
        : IReturn<CompiledNotification>
    {
        /// <summary>
        /// Shares the /notifications/{Id} template with RemoveUserNotificationRequest. Only the
        /// verb, GET or DELETE, tells the two calls apart, so changing one route affects how the
        /// pair is matched.
        /// </summary>
        public virtual string Id { get; set; }
    }

    [Route("/notifications/user", "GET")]
    public partial class GetUserNotificationsRequest
        : PagingRequest, IReturn<PagingResponse<CompiledNotification>>
    {
    }

    [Route("/notifications/popup", "GET")]
    public partial class GetUserPopupsRequest
        : PagingRequest, IReturn<PagingResponse<CompiledNotification>>
    {
    }

    [Route("/notifications/{Id}", "DELETE")]
    public partial class RemoveUserNotificationRequest
        : IReturnVoid
    {
        /// <summary>
        /// Same path as GetUserNotificationRequest but sent with DELETE. Id is the only field and
        /// sits in the path, so no query string is added.
        /// </summary>
        public virtual string Id { get; set; }
    }

    /**
     * Old keypair
     */
    public partial class ArchivedKeys
        : Keys
    {
        /// <summary>
        /// Inherits every Keys field, so an archived entry keeps the full key set plus this
        /// timestamp.
        /// </summary>
        public virtual DateTime ArchivedAt { get; set; }
    }

    public partial class Article
    {
        public virtual string ArticleId { get; set; }
        public virtual string Description { get; set; }
        /// <summary>
        /// decimal keeps base-10 amounts exact: 0.10 + 0.20 gives exactly 0.30, which double
        /// arithmetic does not.
        /// </summary>
        public virtual decimal Price { get; set; }
    }

    public partial class BillingAddress
    {
        /// <summary>
        /// Order, Organization and OrgCreationToken each nest this class, so a field change here
        /// alters all three payloads. Country and CountryCode are separate strings that nothing
        /// here keeps in step.
        /// </summary>
        public virtual string Company { get; set; }
        public virtual string FirstName { get; set; }
        public virtual string LastName { get; set; }
        public virtual string Street { get; set; }
        public virtual string Street2 { get; set; }
        public virtual string ZipCode { get; set; }
        public virtual string City { get; set; }
        public virtual string Country { get; set; }
        public virtual string CountryCode { get; set; }
    }

    public partial class CommissionEntry
    {
        public virtual string Id { get; set; }
        public virtual string PartnerId { get; set; }
        public virtual string OrderId { get; set; }
        public virtual string CustomerName { get; set; }
        public virtual bool Processed { get; set; }
        /// <summary>
        /// Nullable, so an entry can have no processing date. It is stored apart from Processed,
        /// and nothing in this class keeps the two consistent.
        /// </summary>
        public virtual DateTime? ProcessingDate { get; set; }
        public virtual decimal PaidAmount { get; set; }
        public virtual DateTime OrderDate { get; set; }
        public virtual int CommissionPercentage { get; set; }
        public virtual string OrgCreationMode { get; set; }
    }

    public partial class DeviceInfo
    {
        public virtual string Model { get; set; }
        public virtual string Manufacturer { get; set; }
        public virtual string Name { get; set; }
        public virtual string Platform { get; set; }
        public virtual string Version { get; set; }
        public virtual string Idiom { get; set; }
    }

    public partial class Event
    {
        public Event()
        {
            // Values are typed object, so after JSON deserialization their runtime types depend on
            // the serializer. Check the type before casting.
            Data = new Dictionary<string, object> { };
        }
        public virtual string UserId { get; set; }
        public virtual string OrdanizationId { get; set; }
        public virtual EventCategory Category { get; set; }
        public virtual EventType Type { get; set; }
        public virtual DateTime Time { get; set; }
        public virtual string Description { get; set; }
        public virtual Dictionary<string, object> Data { get; set; }
    }

    public partial class Invitation
    {
        public virtual string User { get; set; }
        public virtual InvitationStatus Status { get; set; }
    }

    public partial class Keys
    {
        /// <summary>
        /// ArchivedKeys and UpdateUserKeysRequest inherit Keys, and
        /// TriggerPasswordResetRequestRequest nests it, so adding or renaming a field here changes
        /// all three payloads. The constructor gives KeyIds an empty list.
        /// </summary>
        public Keys()
        {
            KeyIds = new List<string>{};
        }
        public virtual List<string> KeyIds { get; set; }
        public virtual string OrgId { get; set; }
        public virtual string UserId { get; set; }
        public virtual string Fingerprint { get; set; }
        public virtual string PgpSecretKey { get; set; }
        public virtual string PgpPublicKey { get; set; }
        /// <summary>
        /// The same nested type appears in PasswordResetRequest, so both serialize it as a
        /// sub-object with the same two fields.
        /// </summary>
        public virtual PasswordKey PasswordKey { get; set; }
        public virtual int Version { get; set; }
    }

    public partial class License
    {
        public virtual LicenseType Type { get; set; }
        public virtual int UserCount { get; set; }
        public virtual DateTime ExpirationDate { get; set; }
        /// <summary>
        /// A stored flag kept next to ExpirationDate. Nothing in this class computes it from the
        /// date.
        /// </summary>
        public virtual bool IsExpired { get; set; }
    }

    public partial class MailboxItem
    {
        public MailboxItem()
        {
            Recipients = new List<string>{};
        }
        public virtual string Id { get; set; }
        public virtual string Owner { get; set; }
        public virtual string Sender { get; set; }
        public virtual List<string> Recipients { get; set; }
        public virtual string Subject { get; set; }
        public virtual DateTime CreatedAt { get; set; }
        public virtual DateTime LastTimeProcessed { get; set; }
        /// <summary>
        /// long, so sizes above int's 2,147,483,647 fit.
        /// </summary>
        public virtual long Size { get; set; }
    }

    public partial class MailQueueItem
    {
        public MailQueueItem()
        {
            // Each recipient has its own delivery status, so one queue item tracks an outcome per
            // address rather than a single status.
            Recipients = new List<RecipientStatus>{};
        }
        public virtual string Id { get; set; }
        public virtual string SecureMailId { get; set; }
        public virtual string Sender { get; set; }
        public virtual List<RecipientStatus> Recipients { get; set; }
        public virtual DateTime Created { get; set; }
        public virtual DateTime LastProcessed { get; set; }
    }

    public partial class Metrics
    {
        /// <summary>
        /// Every counter is a long, so totals above 2,147,483,647 fit.
        /// </summary>
        public virtual long ReceivedMessages { get; set; }
        public virtual long SentMessages { get; set; }
        public virtual long AccountsCreated { get; set; }
        public virtual long Authentications { get; set; }
        public virtual long FailedAuthentications { get; set; }
        public virtual long PublicKeyRequestsById { get; set; }
        public virtual long PublicKeyRequestsByAddress { get; set; }
        public virtual long PublicKeysNotFoundById { get; set; }
        public virtual long PublicKeysNotFoundByAddress { get; set; }
    }

    public partial class Notification
    {
        public virtual string Language { get; set; }
        public virtual string Subject { get; set; }
        public virtual string Text { get; set; }
    }

    public partial class NotificationInfo
    {
        public NotificationInfo()
        {
            // Each Notification carries its own Language, so this list can hold the same message
            // in several languages under one NotificationId.
            Notifications = new List<Notification>{};
        }
        public virtual string Id { get; set; }
        public virtual string NotificationId { get; set; }
        public virtual DateTime Published { get; set; }
        public virtual List<Notification> Notifications { get; set; }
        public virtual NotificationType Type { get; set; }
    }

    public partial class Order
    {
        public Order()
        {
            OrderItems = new List<OrderItem>{};
        }
        public virtual string Id { get; set; }
        public virtual string OrganizationId { get; set; }
        public virtual BillingAddress BillingAddress { get; set; }
        public virtual string Buyer { get; set; }
        public virtual DateTime OrderDate { get; set; }
        public virtual string OrderNumber { get; set; }
        public virtual string VatId { get; set; }
        public virtual List<OrderItem> OrderItems { get; set; }
        /// <summary>
        /// Amounts are decimal for exact cents, but VAT is a string, so its text must be parsed
        /// before any arithmetic with it.
        /// </summary>
        public virtual decimal NetAmount { get; set; }
        public virtual string VAT { get; set; }
        public virtual decimal VatAmount { get; set; }
        public virtual decimal GrossAmount { get; set; }
        /// <summary>
        /// A numeric invoice number, kept apart from the string OrderNumber.
        /// </summary>
        public virtual long InvoiceNumber { get; set; }
        public virtual string PaymentType { get; set; }
        public virtual string OrderStatus { get; set; }
    }

    public partial class OrderItem
    {
        public virtual string Type { get; set; }
        /// <summary>
        /// uint, so Quantity and UserCount cannot be negative. Their range is 0 to 4,294,967,295.
        /// </summary>
        public virtual uint Quantity { get; set; }
        public virtual string ProductNumber { get; set; }
        public virtual string Description { get; set; }
        public virtual uint UserCount { get; set; }
        public virtual decimal UnitPrice { get; set; }
        public virtual decimal TotalPrice { get; set; }
    }

    public partial class Organization
    {
        public virtual string Id { get; set; }
        public virtual string OrganizationType { get; set; }
        public virtual string Name { get; set; }
        public virtual string VatId { get; set; }
        public virtual BillingAddress BillingAddress { get; set; }
        public virtual License License { get; set; }
        public virtual bool IsFennedorPartner { get; set; }
        public virtual ResellerStatus ResellerStatus { get; set; }
        public virtual string CommissionBenificiary { get; set; }
        /// <summary>
        /// Nullable, so "no percentage set" stays distinct from 0.
        /// </summary>
        public virtual int? CommissionPercentage { get; set; }
    }

    public partial class OrganizationMember
    {
        public OrganizationMember()
        {
            Roles = new List<string>{};
        }
        /// <summary>
        /// An int, while the other Id properties in this namespace are strings.
        /// </summary>
        public virtual int Id { get; set; }
        public virtual string Name { get; set; }
        public virtual List<string> Roles { get; set; }
        public virtual bool RegistrationPending { get; set; }
    }

    public partial class OrganizationProfile
    {
        public virtual string LogoImage { get; set; }
        public virtual string Name { get; set; }
        public virtual string Street { get; set; }
        public virtual string City { get; set; }
        public virtual string PhoneNumber { get; set; }
        public virtual string InfoUrl { get; set; }
    }

    public partial class OrgCreationToken
    {
        public virtual string Id { get; set; }
        public virtual string PartnerId { get; set; }
        public virtual string OrganizationName { get; set; }
        public virtual BillingAddress BillingAddress { get; set; }
        public virtual DateTime CreationDate { get; set; }
    }

    public partial class PartnerCustomer
    {
        public virtual string CustomerId { get; set; }
        public virtual string Name { get; set; }
        public virtual DateTime CreationDate { get; set; }
        public virtual string LicenseType { get; set; }
        public virtual DateTime FirstOrderDate { get; set; }
        public virtual DateTime LicenseExpiration { get; set; }
        /// <summary>
        /// Both counts are uint. Subtracting them in unchecked code wraps when the current count is
        /// higher: 5 minus 7 yields 4,294,967,294, so compare before subtracting.
        /// </summary>
        public virtual uint LicenseUserCount { get; set; }
        public virtual uint CurrentUserCount { get; set; }
    }

    public partial class PartnerStatusRequest
    {
        public virtual string Username { get; set; }
        public virtual string OrganizationId { get; set; }
        public virtual string FullName { get; set; }
        public virtual string PhoneNumber { get; set; }
        public virtual string Comment { get; set; }
        /// <summary>
        /// A string here, whereas SetPartnerStatus sends Status as a bool.
        /// </summary>
        public virtual string Status { get; set; }
        public virtual string StatusComment { get; set; }
    }

    public partial class PasswordKey
    {
        public virtual string EncryptedPasswordKey { get; set; }
        public virtual string MasterKeyFingerprint { get; set; }
    }

    public partial class PasswordResetRequest
    {
        public virtual string UserId { get; set; }
        public virtual string OrgId { get; set; }
        public virtual string PasswordHash { get; set; }
        public virtual PasswordKey PasswordKey { get; set; }
    }

    public partial class PaymentType
    {
        public virtual string PaymentName { get; set; }
        public virtual bool Recurring { get; set; }
        /// <summary>
        /// Bank and card fields sit side by side as plain strings. Nothing here requires either
        /// group to be filled.
        /// </summary>
        public virtual string Iban { get; set; }
        public virtual string Bic { get; set; }
        public virtual string Holder { get; set; }
        public virtual string CardBrand { get; set; }
        public virtual string CardNumber { get; set; }
        public virtual string CardExpiryDate { get; set; }
        public virtual string CardAccount { get; set; }
    }

    public partial class PermissionDescription
    {
        public PermissionDescription()
        {
            // Both lists start empty, so a description with no roles or dependencies serializes as
            // empty lists rather than omitted fields.
            FromRoles = new List<string>{};
            PermissionDependencies = new List<string>{};
        }
        public virtual string PermissionValue { get; set; }
        public virtual string GroupName { get; set; }
        public virtual string Name { get; set; }
        public virtual string Description { get; set; }
        public virtual List<string> FromRoles { get; set; }
        public virtual bool IsSet { get; set; }
        public virtual bool IsExplicit { get; set; }
        public virtual List<string> PermissionDependencies { get; set; }
    }

    public partial class PushNotificationAccount
    {
        public virtual string AccountName { get; set; }
        public virtual string SecretHash { get; set; }
    }

    public partial class RecipientStatus
    {
        public virtual string Address { get; set; }
        public virtual DeliveryStatus Status { get; set; }
        /// <summary>
        /// The last response code and error text are stored beside Status, so an item keeps its
        /// latest failure details alongside its delivery state.
        /// </summary>
        public virtual int ResponseCode { get; set; }
        public virtual string LastErrorMessage { get; set; }
    }

    public partial class ResellerInfo
    {
        public virtual string Id { get; set; }
        public virtual string Name { get; set; }
        public virtual string Location { get; set; }
    }

    public partial class ResellerStatus
    {
        public virtual string ResellerOrganizationId { get; set; }
        public virtual bool CommissionEnabled { get; set; }
    }

    public partial class TrustedDevice
    {
        public virtual string DeviceId { get; set; }
        public virtual string DeviceName { get; set; }
        public virtual DateTime LastLogon { get; set; }
    }

    public partial class TrustedDomain
    {
        public virtual string Id { get; set; }
        public virtual string Domain { get; set; }
        public virtual DateTime CreatedAt { get; set; }
    }
}

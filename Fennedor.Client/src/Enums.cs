namespace Fennedor.Client
{
    // Enums that the cloud DTOs name. No file names any of their members, so they hold none.
    public enum EventCategory { }

    public enum EventType { }

    public enum ComplianceEventType { }

    public enum InvitationStatus { }

    public enum NotificationType { }

    public enum DeliveryStatus { }

    public enum OrganizationRole { }

    public enum LicenseType { }
}

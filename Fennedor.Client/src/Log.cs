/*
 * Paged log queries. One searches the event log by user, organization, type, category and time
 * range. The other searches an organization's compliance log with similar filters. Both return
 * pages of Event.
 */
using System;

using ServiceStack;

namespace Fennedor.Client
{
    [Route("/eventlog", "GET")]
    public class GetEventLogEventsRequest : PagingRequest, IReturn<PagingResponse<Event>>
    {
        public virtual string UserId { get; set; }

        public virtual string OrgId { get; set; }

        /// <summary>
        /// The filters are nullable, so any left null are not sent and that criterion is not
        /// applied by the request.
        /// </summary>
        public virtual EventType? Type { get; set; }

        public virtual EventCategory? Category { get; set; }

        public virtual DateTime? StarTime { get; set; }

        public virtual DateTime? EndTime { get; set; }
    }

    [Route("/organization/{OrganizationId}/compliance", "GET")]
    public class GetComplianceLogEntries : PagingRequest, IReturn<GetComplianceLogEntriesResponse>
    {
        /// <summary>
        /// OrganizationId fills the path placeholder, and the remaining filters go in the query
        /// string.
        /// </summary>
        public virtual string OrganizationId { get; set; }

        public virtual string UserId { get; set; }

        public virtual ComplianceEventType? Type { get; set; }

        public virtual EventCategory? Category { get; set; }

        public virtual DateTime? StarTime { get; set; }

        public virtual DateTime? EndTime { get; set; }
    }

    public class GetComplianceLogEntriesResponse : PagingResponse<Event>
    {
        public virtual ResponseStatus ResponseStatus { get; set; }
    }
}

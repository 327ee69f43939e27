/*
 * Fetches a partner's dashboard figures by PartnerId: customer, invite, active and trial counts as
 * integers, commission totals as decimals, and any errors in ResponseStatus.
 */
using ServiceStack;

namespace Fennedor.Client
{
    [Route("/partner/{PartnerId}/dashboard", "GET")]
    public class GetDashboardData : IReturn<GetDashboardDataResponse>
    {
        public virtual string PartnerId { get; set; }
    }

    public class GetDashboardDataResponse
    {
        public virtual int CustomerCount { get; set; }

        public virtual int InviteCount { get; set; }

        public virtual int ActiveCustomers { get; set; }

        public virtual int TrialCustomers { get; set; }

        /// <summary>
        /// decimal keeps these money amounts free of binary floating-point rounding.
        /// </summary>
        public virtual decimal Commission { get; set; }

        public virtual decimal CommissionPaid { get; set; }

        public virtual decimal PotentialUnpaidCommission { get; set; }

        public virtual ResponseStatus ResponseStatus { get; set; }
    }
}

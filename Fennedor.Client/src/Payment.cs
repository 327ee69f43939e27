/*
 * Payment contracts for order status, order listing, fetching, creation and cancellation, a
 * backend paged list, an order export and VAT calculation, plus one organization role assignment.
 * Creating an order sends a billing address, items and acceptance flags. It returns whether the
 * order is free or needs payment, along with a TokenId and the OrderId.
 */
using System;
using System.Collections.Generic;

using ServiceStack;

namespace Fennedor.Client
{
    /// <summary>
    /// Targets an organization route; Id is the organization.
    /// </summary>
    [Route("/organization/{Id}/members/roles", "POST")]
    public class AddOrganizationRoleRequest : IReturnVoid
    {
        public virtual string Id { get; set; }
        public virtual string UserAddress { get; set; }
        public virtual OrganizationRole Role { get; set; }
    }

    [Route("/payment/orders/{OrderId}/status", "GET")]
    public class GetOrderStatusRequest : IReturn<GetOrderStatusResponse>
    {
        public virtual string OrderId { get; set; }
    }

    public class GetOrderStatusResponse
    {
        public virtual string Status { get; set; }
    }

    [Route("/payment/orders", "GET")]
    public class GetOrderListRequest : IReturn<List<Order>>
    {
    }

    [Route("/payment/orders/{OrderId}", "GET")]
    public class GetOrderRequest : IReturn<Order>
    {
        public virtual string OrderId { get; set; }
    }

    [Route("/payment/orders", "POST")]
    public class CreateOrderRequest : IReturn<CreateOrderResponse>
    {
        /// <summary>
        /// Items start as an empty list, so an order built without items serializes an empty array
        /// instead of null.
        /// </summary>
        public CreateOrderRequest()
        {
            OrderItems = new List<OrderItem>();
        }

        public virtual BillingAddress BillingAddress { get; set; }

        public virtual List<OrderItem> OrderItems { get; set; }

        public virtual string OrderNumber { get; set; }

        public virtual string VatId { get; set; }

        /// <summary>
        /// These three flags are plain bools, so any one left unset is sent as false.
        /// </summary>
        public virtual bool LossOfRevocationAccepted { get; set; }

        public virtual bool AllowedToOrder { get; set; }

        public virtual bool TermsAndConditionsAccepted { get; set; }
    }

    /// <summary>
    /// This request declares no IReturn marker, so a typed client cannot infer its response type
    /// and the caller must name it.
    /// </summary>
    [Route("/payment/orders/{OrderId}/cancel", "GET")]
    public class CancelOrderRequest
    {
        public virtual string OrderId { get; set; }
    }

    public class CreateOrderResponse
    {
        public virtual bool IsFreeCharge { get; set; }
        public virtual bool IsPaymentRequired { get; set; }
        public virtual string TokenId { get; set; }
        public virtual string OrderId { get; set; }
    }

    /// <summary>
    /// Two routes share this request, one without OrganizationId in the path and one with it. When
    /// the first route is used, a set OrganizationId travels in the query string instead.
    /// </summary>
    [Route("/backend/payment/orders", "GET")]
    [Route("/backend/payment/orders/{OrganizationId}", "GET")]
    public class GetOrderListBackendRequest : PagingRequest, IReturn<PagingResponse<Order>>
    {
        public virtual DateTime? StartTime { get; set; }

        public virtual DateTime? EndTime { get; set; }

        public virtual string OrganizationId { get; set; }
    }

    [Route("/backend/payment/export/orders", "GET")]
    public class ExportOrdersRequest : IReturn<ExportOrdersResponse>
    {
        public virtual string Format { get; set; }

        /// <summary>
        /// Unlike the backend list's optional times, these dates are non-nullable, so they hold
        /// DateTime.MinValue when left unset.
        /// </summary>
        public virtual DateTime StartDate { get; set; }

        public virtual DateTime EndDate { get; set; }
    }

    public class ExportOrdersResponse
    {
        public virtual IDictionary<string, string> Options { get; set; }
    }

    /// <summary>
    /// POSTs a country code and net amount; the response returns net, VAT and gross as decimals,
    /// with Vat as a string.
    /// </summary>
    [Route("/payment/calculate/vat", "POST")]
    public class CalculateVatRequest : IReturn<CalculateVatResponse>
    {
        public virtual string CountryCode { get; set; }

        public virtual decimal NetAmount { get; set; }
    }

    public class CalculateVatResponse
    {
        public virtual decimal NetAmount { get; set; }

        public virtual decimal VatAmount { get; set; }

        public virtual decimal GrossAmount { get; set; }

        public virtual string Vat { get; set; }
    }
}

/*
 * Holds one order's full detail. This covers billing and optional shipping addresses, shipping and
 * payment methods, status, notes, agreement texts, the shopping cart and the delivery zone. It
 * also carries flags for whether an additional order or a cancellation is allowed.
 */
using System;

namespace Valdelor.Etailer.Models
{
    public class OrderDetailModel
    {
        public bool HasShippingAddress { get; set; }
        public AddressModel BillingAddress { get; set; }
        public bool InvoiceReceipt { get; set; }
        public AddressModel ShippingAddress { get; set; }
        public string ShippingMethodName { get; set; }
        /// <summary>
        /// Unlike OrderDate, the delivery date is kept as a string, so no date parsing or culture
        /// formatting is applied to it here.
        /// </summary>
        public string DeliveryDate { get; set; }
        public string PaymentMethod { get; set; }
        public string PaymentMethodFriendlyName { get; set; }
        public DateTime OrderDate { get; set; }
        public string OrderStatus { get; set; }
        public int OrderStatusId { get; set; }
        public string AlternativeProductOption { get; set; }
        public string OrderNote { get; set; }
        public long OrderId { get; set; }
        public string sellingAgreement { get; set; }
        public string disclosureForm { get; set; }
        public bool obAgreementEnabled { get; set; }
        public string OBEBillUrl { get; set; }
        public ShoppingCartModel ShoppingCart { get; set; }
        public bool IsAdditionalOrderAllowed { get; set; }
        public bool IsOrderCancelAllowed { get; set; }

        public DeliveryZoneModel DeliveryZone { get; set; }
    }
}

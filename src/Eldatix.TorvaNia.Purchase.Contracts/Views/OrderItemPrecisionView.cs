using System;
using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Purchase.Contracts.Views
{
    /// <summary>
    /// An order line with what was ordered, received and cancelled and when it was expected, for delivery precision.
    /// </summary>
    public class OrderItemPrecisionView
    {
        public string Id { get; set; }

        public string ItemId { get; set; }

        public string ItemExternalId { get; set; }

        public string ItemName { get; set; }

        public ICollection<TranslationEntry> ItemDescriptions { get; set; }

        public int? ReceivedQuantity { get; set; }

        public int? CanceledQuantity { get; set; }

        public int TotalQuantity { get; set; }

        public string VendorId { get; set; }

        public string VendorName { get; set; }

        public string OrderCode { get; set; }

        public DateTimeOffset? ExpectedDate { get; set; }

        public int CustomerId { get; set; }
    }
}

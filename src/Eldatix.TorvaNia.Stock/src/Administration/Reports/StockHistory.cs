/*
 * A stock history record for a customer: time stamp, stock id and name, the item's type, assembly
 * and serialized flags and location rule, the quantity, and the value now and one and two months
 * earlier.
 */
using System;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Administration.Reports
{
    public sealed class StockHistory : ICustomerType, IIdentifyableType
    {
        public string Id { get; set; }
        public int? CustomerId { get; set; }
        public DateTimeOffset TimeStamp { get; set; }
        public LocationAssignmentRule Rule { get; set; }
        public ItemType ItemType { get; set; }
        public bool? ItemIsAssembly { get; set; }
        public bool? ItemIsSerialized { get; set; }
        public string StockId { get; set; }
        public string StockName { get; set; }
        public int Quantity { get; set; }
        public decimal Value { get; set; }
        public decimal OneMonthAgoValue { get; set; }
        public decimal TwoMonthsAgoValue { get; set; }
        /// <summary>
        /// Consumption, average consumption and turnover are nullable and may be absent, as are the
        /// last modification time and the assembly and serialized flags above.
        /// </summary>
        public decimal? Consumption { get; set; }
        public decimal? AverageConsumption { get; set; }
        public decimal? Turnover { get; set; }
        public DateTimeOffset? LastModified { get; set; }
    }
}

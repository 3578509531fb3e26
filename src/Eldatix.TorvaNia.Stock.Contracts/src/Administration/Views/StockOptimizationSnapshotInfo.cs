/*
 * Record of a stock optimization run's settings with its own Id and a customer id. Unlike
 * StockOptimizationParams, its From and To are required and it keeps a fixed SafetyStock.
 */
using System;
using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Views
{
    public class StockOptimizationSnapshotInfo : ICustomerType, IIdentifyableType
    {
        public string Id { get; set; }
        public int? CustomerId { get; set; }
        public DateTimeOffset From { get; set; }
        public DateTimeOffset To { get; set; }
        public decimal ServiceLevel { get; set; }
        public bool CalculateSafetyStock { get; set; }
        public int SafetyStock { get; set; }
        public ICollection<string> OrderingDays { get; set; }
        public ICollection<string> Vendors { get; set; }
        public ICollection<string> Stocks { get; set; }
        public ICollection<string> Devices { get; set; }
        public ICollection<string> ItemCategory { get; set; }
        public ICollection<string> ItemClassification { get; set; }

        /// <summary>
        /// Progress counters that stay null until set; nothing here enforces that processed plus
        /// failed stays within the total.
        /// </summary>
        public int? TotalNumberOfItems { get; set; }
        public int? ProcessedNumberOfItems { get; set; }
        public int? FailedNumberOfItems { get; set; }
    }
}

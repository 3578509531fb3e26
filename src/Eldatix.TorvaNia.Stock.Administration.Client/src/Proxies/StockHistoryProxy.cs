/*
 * Carries one sealed history row for a stock at a timestamp, with item flags, quantity, value, the
 * values one and two months back, and optional consumption and turnover figures.
 */
using System;

namespace Eldatix.TorvaNia.Stock.Administration.Client.Proxies
{
    public sealed class StockHistoryProxy
    {
        public string Id { get; set; }

        public DateTimeOffset TimeStamp { get; set; }

        public string Rule { get; set; }

        public string ItemType { get; set; }

        public bool ItemIsAssembly { get; set; }

        public bool ItemIsSerialized { get; set; }

        public string StockId { get; set; }

        public string StockName { get; set; }

        public int Quantity { get; set; }

        public decimal Value { get; set; }

        public decimal OneMonthAgoValue { get; set; }

        public decimal TwoMonthsAgoValue { get; set; }

        /// <summary>
        /// Consumption, AverageConsumption and Turnover are nullable, while all the value fields
        /// above read as 0 when unset.
        /// </summary>
        public decimal? Consumption { get; set; }

        public decimal? AverageConsumption { get; set; }

        public decimal? Turnover { get; set; }
    }
}

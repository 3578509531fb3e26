/*
 * Carries the outcome of a stock optimization run with item, device and stock ids, tagged with a
 * customer id and its own id through ICustomerType and IIdentifyableType. The computed order
 * point, max quantity and safety stock are nullable and sit beside three series of
 * StockLevelInTime points, consumption and pick figures, and a cost with its currency name and
 * position as strings. Failure detail is held in StockOptimizationResultError, which has its own
 * Log separate from the result's Log.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Lookups;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration
{
    public class StockOptimizationResult : ICustomerType, IIdentifyableType
    {
        public string Id { get; set; }

        public int? CustomerId { get; set; }
        public string ItemId { get; set; }
        public string ItemExternalId { get; set; }
        public string DeviceId { get; set; }
        public string StockId { get; set; }
        public string StockName { get; set; }

        public int? OrderPoint { get; set; }
        public int? MaxQuantity { get; set; }
        public int? SafetyStock { get; set; }
        public StockLevelInTime[] StockLevels { get; set; }
        public StockLevelInTime[] SafetyStockLevels { get; set; }
        public StockLevelInTime[] HistoricalStockLevels { get; set; }
        public bool IsSucceeded { get; set; }
        public ItemClassification? Classification { get; set; }
        public int NumberOfPicks { get; set; }
        public int? DispensePackageQuantity { get; set; }
        public int PurchasedQuantity { get; set; }
        /// <summary>
        /// Consumption values are decimal and so can hold fractions, whereas PurchasedQuantity and
        /// NumberOfPicks are whole numbers.
        /// </summary>
        public decimal AverageDailyConsumption { get; set; }
        public decimal ConsumedQuantity { get; set; }
        public decimal? CostOfPicks { get; set; }
        public string CostOfPicksCurrency { get; set; }
        public string CostOfPicksCurrencyPosition { get; set; }
        public StockOptimizationResultError Error { get; set; }
        public string[] Log { get; set; }

        public string TaskId { get; set; }
        public int Version { get; set; }
    }

    public class StockOptimizationResultError
    {
        public string Message { get; set; }

        public string Details { get; set; }

        public string[] Log { get; set; }
    }
}

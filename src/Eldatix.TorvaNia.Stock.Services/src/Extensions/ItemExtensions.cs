/*
 * Derives item costs and issue quantities. CostPerHour normalises a usage cost to an hourly rate,
 * and the dispense-price helpers turn a vendor per-piece price into a dispense-unit price
 * converted to system currency. GetQuantityLeftForIssue caps an issue quantity. The Item overloads
 * only choose the net or gross vendor price and the item's units, then defer to the decimal
 * overload.
 */
using System;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Extensions;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Stock.Contracts.Views;

namespace Eldatix.TorvaNia.Stock.Services.Extensions
{
    public static class ItemExtensions
    {
        public static decimal? CostPerHour(this Item item)
        {
            const int hoursInDay = 24;
            const int daysInWeek = 7;
            // Months are taken as 30 days, so a cost of 720 per month gives 720 / 30 / 24 = 1 per
            // hour.
            const int daysInMonth = 30;

            decimal? costPerHour = null;

            var timeUsageCost = item.UsageCost;
            switch (timeUsageCost?.TimePeriod?.Units)
            {
                case TimeUnits.Hours:
                    costPerHour = timeUsageCost.Cost;
                    break;
                case TimeUnits.Days:
                    costPerHour = timeUsageCost.Cost / hoursInDay;
                    break;
                case TimeUnits.Weeks:
                    costPerHour = timeUsageCost.Cost / daysInWeek / hoursInDay;
                    break;
                case TimeUnits.Months:
                    costPerHour = timeUsageCost.Cost / daysInMonth / hoursInDay;
                    break;
                // No usage cost, no time period or any other unit yields null rather than a
                // guessed rate.
                default:
                    costPerHour = null;
                    break;
            }

            return costPerHour;
        }

        public static decimal? GetPricePerDispenseUnit(this Item item, decimal? ratioFrom, decimal? ratioTo)
        {
            // VendorItem is dereferenced directly, so an item without a vendor item throws instead
            // of returning null.
            return GetPricePerDispenseUnit(item.VendorItem.PricePerPiece, ratioFrom, ratioTo, item.Units);
        }

        public static decimal? GetGrossPricePerDispenseUnit(this Item item, decimal? ratioFrom, decimal? ratioTo)
        {
            return GetPricePerDispenseUnit(item.VendorItem.GrossPricePerPiece, ratioFrom, ratioTo, item.Units);
        }

        public static decimal? GetPricePerDispenseUnit(this decimal? pricePerPiece, decimal? ratioFrom, decimal? ratioTo, QuantityUnits units)
        {
            // A missing price short-circuits to null before any unit or currency conversion is
            // attempted.
            if (!pricePerPiece.HasValue)
            {
                return null;
            }

            var unitPrice = units.DispensePrice(pricePerPiece.Value);

            return CurrencyConversion.ToSystem(ratioFrom, ratioTo, unitPrice);
        }

        /// <summary>
        /// Quantity of the item that can still be issued from a location holding locationQuantity:
        /// the stock there, limited by the requested quantity and, when the action is known, by what
        /// the action still lacks (total less already picked). Never below zero.
        /// </summary>
        public static int GetQuantityLeftForIssue(this Item item, decimal locationQuantity, int requestedQuantity, ItemActionView itemAction)
        {
            var lacking = itemAction == null
                ? requestedQuantity
                : itemAction.TotalQuantity - itemAction.AvailableQuantity.GetValueOrDefault();

            // Example: 7.9 at the location, 10 requested, action total 12 with 5 available gives
            // lacking 7, so the result is min(7, 10, 7) = 7; a negative lacking clamps to 0.
            return (int)Math.Max(0, Math.Min(Math.Floor(locationQuantity), Math.Min(requestedQuantity, lacking)));
        }
    }
}

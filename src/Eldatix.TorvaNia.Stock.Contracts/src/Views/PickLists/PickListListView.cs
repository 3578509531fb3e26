/*
 * A pick list row as listed: name, total and available quantity, target date, the quantity rules,
 * its cost allocation path and the identification of its items.
 */
using Eldatix.TorvaNia.Stock.Contracts.DailyUse;
using Eldatix.TorvaNia.Stock.DailyUse;
using System;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.Views.PickLists
{
    public sealed class PickListListView
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public int Quantity { get; set; }
        public int AvailableQuantity { get; set; }
        public bool FixedQuantities { get; set; }
        public DateTimeOffset? TargetDate { get; set; }
        public bool AllowChangeQuantity { get; set; }
        public bool AllowPickMoreThanRequested { get; set; }
        public string ExternalId { get; set; }
        public CostAllocationPath CostAllocationPath { get; set; }
        /// <summary>
        /// Fully qualified to the ItemIdentificationView class in Contracts.DailyUse.
        /// </summary>
        public ICollection<Eldatix.TorvaNia.Stock.Contracts.DailyUse.ItemIdentificationView> Items { get; set; }
    }
}

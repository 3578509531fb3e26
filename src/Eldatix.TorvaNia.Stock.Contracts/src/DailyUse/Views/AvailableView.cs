/*
 * Abstract base for views of an item available in stock. It holds the item's identity and codes,
 * prices, tracking flags, quantity, location rule, serial numbers, category data and custom
 * fields. It implements IItemIdentificationView and declares no authorization method of its own.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Stock.Lookups;
using System;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
    public abstract class AvailableView : IItemIdentificationView
    {
        public string Id { get; set; }
        public string ItemName { get; set; }
        public string ItemExternalId { get; set; }
        public UnitOfMeasure? UnitOfMeasure { get; set; }
        public string Description { get; set; }
        public string OrderCode { get; set; }
        public string ServiceCode { get; set; }
        public string BarCode { get; set; }
        /// <summary>
        /// PricePerPiece is not nullable, so it reads 0 when unset, while GrossPricePerPiece stays
        /// null when no gross price is supplied.
        /// </summary>
        public decimal PricePerPiece { get; set; }
        public decimal? GrossPricePerPiece { get; set; }
        public bool IsSerialized { get; set; }
        public bool IsAssembly { get; set; }
        public int Quantity { get; set; }
        public LocationAssignmentRule? Rule { get; set; }
        public ICollection<string> SerialNumbers { get; set; }
        public DateTimeOffset? LastCreated { get; set; }
        public ItemType ItemType { get; set; }
        public int? PackageQuantity { get; set; }
        public string OwnCategory { get; set; }
        /// <summary>
        /// OwnCategoryPath is an array of CategoryView id and name pairs, kept separate from the
        /// OwnCategory string.
        /// </summary>
        public CategoryView[] OwnCategoryPath { get; set; }
        public string Vendor { get; set; }
        public string Manufacturer { get; set; }
        public ICollection<Domain.Model.CustomFieldValueView> CustomFieldValues { get; set; }
    }
}

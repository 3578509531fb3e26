/*
 * Flat read model for one picked item row. It combines item identity and classification, quantity
 * and unit, who picked it and when, loan end, critical level, device, vendor and manufacturer. Its
 * only logic is GetAuthorizedViewInfo. Every other member is a settable auto-property with no
 * initializer, so unset references stay null and unset numbers stay zero.
 */
using System;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Type = Eldatix.TorvaNia.Stock.Item;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Views
{
    public class PickedItemsOverview : IAuthorizedViewEntity, IItemOverview, IAPItemIdentificationView
    {
        public string Id { get; set; }
        public string ItemId { get; set; }
        public string ItemExternalId { get; set; }
        public string ItemName { get; set; }
        public string ItemDescription { get; set; }
        public Lookups.ItemType ItemType { get; set; }
        public string BarCode { get; set; }
        public string OrderCode { get; set; }
        public string GtcClassification { get; set; }
        public string CategoryId { get; set; }
        public string DefinitionId { get; set; }
        public string DefinitionValue { get; set; }
        public string StepId { get; set; }
        public string StepName { get; set; }
        public string SerialNumber { get; set; }
        public bool IsSerialized { get; set; }
        public bool IsScrapAllowed { get; set; }
        public int Quantity { get; set; }
        /// <summary>
        /// Nullable, so a row can have no unit of measure; PackageQuantity, PickedOn, LoanTimeEnds
        /// and CriticalLevel are likewise optional.
        /// </summary>
        public UnitOfMeasure? UnitOfMeasure { get; set; }
        public int? PackageQuantity { get; set; }
        public string PickedBy { get; set; }
        public string PickedByUserName { get; set; }
        public DateTimeOffset? PickedOn { get; set; }
        public DateTimeOffset? LoanTimeEnds { get; set; }
        public int? CriticalLevel { get; set; }
        public string DeviceId { get; set; }
        public string DeviceName { get; set; }
        public string VendorId { get; set; }
        public string ManufacturerId { get; set; }
        public int Level { get; set; }

        /// <summary>
        /// Fully qualified because the file has no using for System.Collections.Generic; null
        /// unless the producer sets it.
        /// </summary>
        public System.Collections.Generic.ICollection<CustomFieldValueView> CustomFieldValues { get; set; }

        /// <summary>
        /// Returns a new one-element array on each call, pairing ItemId with typeof(Type); the
        /// file-level alias makes Type mean Item here, not System.Type.
        /// </summary>
        public System.Collections.Generic.IEnumerable<AuthorizedViewInfo> GetAuthorizedViewInfo()
        {
            return new AuthorizedViewInfo[]
            {
                new AuthorizedViewInfo(this.ItemId, typeof(Type))
            };
        }
    }
}

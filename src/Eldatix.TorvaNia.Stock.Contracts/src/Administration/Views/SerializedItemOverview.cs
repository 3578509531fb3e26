/*
 * Wide read model for one serialized item instance. It joins the instance (serial number, status,
 * lot, availability, location, stock and device) with service data, pick and loan limits, tool
 * life and the parent item's descriptive fields. The item fields are shared with the other
 * overviews through IItemOverview and IAPItemIdentificationView. Apart from GetAuthorizedViewInfo,
 * every member is a settable auto-property.
 */
using System;
using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Stock.Lookups;
using Type = Eldatix.TorvaNia.Stock.Item;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Views
{
    public class SerializedItemOverview : IAuthorizedViewEntity, IItemOverview, IAPItemIdentificationView
    {
        public string Id { get; set; }
        public string ItemId { get; set; }
        public string ItemExternalId { get; set; }
        public string ItemName { get; set; }
        public string SerialNumber { get; set; }
        public bool IsFromExternalSource { get; set; }
        /// <summary>
        /// Nullable here, unlike ItemStatus and ItemType further down, so a row may report no
        /// instance or availability state.
        /// </summary>
        public SerializedInstanceStatus? InstanceStatus { get; set; }
        public string StockId { get; set; }
        public string StockName { get; set; }
        public string DeviceId { get; set; }
        public string DeviceName { get; set; }
        public string StorageDeviceName { get; set; }
        public AvailabilityState? AvailabilityState { get; set; }
        public string LocationId { get; set; }
        public string LocationName { get; set; }
        public string ServiceOrderId { get; set; }
        public string ServiceListId { get; set; }
        public string ServiceOrderExternalId { get; set; }
        public bool HasServiceCalibration { get; set; }
        /// <summary>
        /// The three service dates are separate optional values; nothing in this class orders or
        /// relates them.
        /// </summary>
        public DateTimeOffset? TargetServiceDate { get; set; }
		public DateTimeOffset? ServiceIntervalEnds { get; set; }
        public DateTimeOffset? ServiceTriggerDate { get; set; }
        /// <summary>
        /// PickedRemaining is a TimeSpecification while NumOfPicksRemaining is a nullable count;
        /// either can be absent on its own.
        /// </summary>
        public TimeSpecification PickedRemaining { get; set; }
        public int? NumOfPicksRemaining { get; set; }
        public DateTimeOffset? LastService { get; set; }
        public DateTimeOffset? LoanTimeEnds { get; set; }
        public int Level { get; set; }

        public string ItemDescription { get; set; }
        public ItemType ItemType { get; set; }
        public ItemStatus ItemStatus { get; set; }
        public int? PackageQuantity { get; set; }
        public string VendorId { get; set; }
        public string ManufacturerId { get; set; }
        public string CategoryId { get; set; }
        public string BarCode { get; set; }
        public string OrderCode { get; set; }

        public ItemClassification ItemClassification { get; set; }
        public string GtcClassification { get; set; }
        public System.Collections.Generic.ICollection<CustomFieldValueView> CustomFieldValues { get; set; }
        public bool IsQuoted { get; set; }
        public bool IsAssembly { get; set; }
        public bool IsServiced { get; set; }
        /// <summary>
        /// ToolLife holds the definition and ToolLifeConsumed the nullable consumed amount; this
        /// class does not compare them.
        /// </summary>
        public ToolLifeDefinition ToolLife { get; set; }
        public int? ToolLifeConsumed { get; set; }
        public string LotNumber { get; set; }

        /// <summary>
        /// Keys authorization on the parent ItemId with the Item type behind the Type alias, not on
        /// the instance Id.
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

/*
 * Flat row that joins an item's identification fields with the stock location, storage module and
 * storage device holding it. It also carries the location rule, capabilities, physical quantities,
 * unit of measure and location geometry. Authorization is keyed on the item, not on the device.
 * Every value is a plain auto-property filled by whoever projects the row.
 */
using System.Collections.Generic;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
    public class QuantitiesListView : IAuthorizedViewEntity
    {
        public string Id { get; set; }

        /// <summary>
        /// Each enumeration yields one entry built from ItemId and the Item type. As an iterator it
        /// reads ItemId only when enumerated, so it uses whatever value is set at that moment.
        /// </summary>
        public IEnumerable<AuthorizedViewInfo> GetAuthorizedViewInfo()
        {
            yield return new AuthorizedViewInfo(ItemId, typeof(Item));
        }

        public string ItemExternalId { get; set; }

        public string ItemName { get; set; }

        public string Description { get; set; }

        public ItemType ItemType { get; set; }

	    public int? PackageQuantity { get; set; }

		public string OwnCategory { get; set; }

		public string Vendor { get; set; }

		public string Manufacturer { get; set; }

		public string OrderCode { get; set; }

		public string ServiceCode { get; set; }
		
        public string BarCode { get; set; }
	
        public string CustomField1 { get; set; }

		public string CustomField2 { get; set; }

		public string CustomField3 { get; set; }

		public string StorageModuleId { get; set; }

        public string StorageModuleName { get; set; }

        public string StockLocationId { get; set; }

        public string StockLocationName { get; set; }

		public string StorageDeviceId { get; set; }

		public string StorageDevice { get; set; }

		public StockLocationStatus Status { get; set; }


	    public bool IsOpenStorageDevice { get; set; }

	    public bool IsCoilStorageDevice { get; set; }

		public long Capabilities { get; set; }

        public LocationAssignmentRule StockLocationRule { get; set; }

        /// <summary>
        /// The nullable maximum sits beside a non-nullable current quantity, so a row can lack a
        /// recorded maximum while its quantity defaults to zero.
        /// </summary>
        public int? PhysicalMaxQuantity { get; set; }
        public int PhysicalQuantity { get; set; }
        public string ItemId { get; set; }

        public UnitOfMeasure? UnitOfMeasure { get; set; }
        public Dimension LocationPosition { get; set; }
        public Dimension LocationDimension { get; set; }
    }
}

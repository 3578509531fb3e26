/*
 * Describes one inventory line: which item, and where it sits (stock, device, storage device and
 * module, and a location with position and dimension). It also holds the expected versus counted
 * quantity and serial and lot data. It names the item for access checks and exposes the
 * identification fields of the two item identification interfaces it implements.
 */
namespace Eldatix.TorvaNia.Stock.Contracts.Views
{
    using System;
    using System.Collections.Generic;
    using Eldatix.TorvaNia.Domain.Model;
    using Eldatix.TorvaNia.Domain.Model.Lookups;
    using Eldatix.TorvaNia.Stock.Contracts.Administration.Views;
    using Eldatix.TorvaNia.Stock.Contracts.DailyUse;
    using Eldatix.TorvaNia.Stock.Lookups;
    using System.ComponentModel.DataAnnotations;

    public class ClientInventoryItem : IAuthorizedViewEntity, IItemIdentificationView, IAPItemIdentificationView
	{        
        
		/// <summary>
		/// RequiredAttribute rejects null, empty and whitespace-only strings by default.
		/// </summary>
		[Required]
        public string Id { get; set; }

        /// <summary>
        /// Returns a new one-element array naming ItemId with the Item type; the line's own Id is
        /// not included.
        /// </summary>
        public IEnumerable<AuthorizedViewInfo> GetAuthorizedViewInfo()
        {
            return new[] { new AuthorizedViewInfo(this.ItemId, typeof(Item)) };
        }

        /// <summary>
        /// The type allows null, but the attribute makes validation fail when no version is
        /// supplied.
        /// </summary>
        [Required]
        public System.Nullable<Int32> Version { get; set; }
        public System.String ItemId { get; set; }
        public System.String ItemExternalId { get; set; }

        public string Description { get; set; }

        public System.String ItemDescription { get; set; }

        public System.String OrderCode { get; set; }

        public string ServiceCode { get; set; }

        public string BarCode { get; set; }

        public ICollection<CustomFieldValueView> CustomFieldValues { get; set; }
        public System.Decimal StandardCost { get; set; }
        public System.Nullable<System.Int32> PackageQuantity { get; set; }
        public System.Boolean IsSerialized { get; set; }
        public System.Boolean IsAssembly { get; set; }
        public IEnumerable<String> SerialNumbers { get; set; }
        /// <summary>
        /// Nullable, so an item may carry no unit.
        /// </summary>
        public System.Nullable<UnitOfMeasure> UnitOfMeasure { get; set; }
        public System.String ItemName { get; set; }
        public System.String Stock { get; set; }
        public System.String Device { get; set; }
        public System.String StorageDevice { get; set; }
        public System.String StorageDeviceId { get; set; }
        public System.String StorageModule { get; set; }
        public System.String StorageModuleId { get; set; }
        public System.Int32 StorageModuleOrder { get; set; }
        public System.Boolean IsOpenStorageDevice { get; set; }
        public System.Boolean IsCoilStorageDevice { get; set; }
        public System.Boolean IsControlledStorageModule { get; set; }
        public System.String StorageDeviceManufacturer { get; set; }
        public System.Int64 Capabilities { get; set; }
        public System.String StockLocation { get; set; }
        public System.String StockLocationId { get; set; }
        public Dimension LocationPosition { get; set; }
        public Dimension LocationDimension { get; set; }
        /// <summary>
        /// ExpectedQuantity is a plain int, while RealQuantity below is nullable. A line not yet
        /// counted can therefore be told apart from one counted as 0.
        /// </summary>
        public Int32 ExpectedQuantity { get; set; }
        public LocationAssignmentRule StockLocationRule { get; set; }
        public System.Nullable<DateTimeOffset> LastInventory { get; set; }        
        public System.Nullable<Int32> RealQuantity { get; set; }
        public string Reason { get; set; }
        public Boolean IsModifiedSinceLastInventory { get; set; }


        public ItemType ItemType { get; set; }
        public string OwnCategory { get; set; }
        public string Vendor { get; set; }
        public string Manufacturer { get; set; }

        public string CategoryId { get; set; }
        public string VendorId { get; set; }
        public string ManufacturerId { get; set; }

        /// <summary>
        /// LotNumber is free text kept separate from HasLotNumbersTracking; nothing here ties one
        /// to the other.
        /// </summary>
        public String LotNumber { get; set; }
        public Boolean HasLotNumbersTracking { get; set; }
        public Nullable<System.Int32> ManipulationGroupId { get; set; }
    }
}

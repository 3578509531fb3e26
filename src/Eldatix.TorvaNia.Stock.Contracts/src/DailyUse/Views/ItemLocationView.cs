using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Stock.Lookups;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
    /// <summary>
    /// Abstract base for one item at one location. Id is taken from the location whenever one is
    /// known.
    /// </summary>
    public abstract class ItemLocationView : LocationView, IItemIdentificationView
    {
        private string _id;
        public string Id
        {
            // LocationId wins whenever it is not null. With LocationId "L1" and Id set to "X", Id
            // reads "L1", and "X" shows only while LocationId is null. Setting Id never changes
            // LocationId.
            get => LocationId ?? _id;
            set => _id = value;
        }

        public string ItemId { get; set; }
        public string ItemExternalId { get; set; }
        public string Description { get; set; }
        public string OrderCode { get; set; }
        public string ServiceCode { get; set; }
        public string BarCode { get; set; } 
        public string ItemName { get; set; }
        public bool IsSerialized { get; set; }
        public bool IsAssembly { get; set; }
        public ICollection<string> SerialNumbers { get; set; }
        /// <summary>
        /// Quantity and AvailableQuantity are set separately, and nothing here keeps one below the
        /// other.
        /// </summary>
        public int Quantity { get; set; }
        public int AvailableQuantity { get; set; }
        public UnitOfMeasure? UnitOfMeasure { get; set; }
        public bool HasLotNumbersTracking { get; set; }

        public ItemType ItemType { get; set; }

        /// <summary>
        /// LocationRule is not nullable here, unlike in AvailableView and FlowTransaction.
        /// </summary>
        public LocationAssignmentRule LocationRule { get; set; }

        public int? PackageQuantity { get; set; }

        public string OwnCategory { get; set; }

        public ICollection<CustomFieldValueView> CustomFieldValues { get; set; }

        public string LotNumber { get; set; }
        public string Vendor { get; set; }
        public string Manufacturer { get; set; }

        // Arhitecture findings 
        //
        // requirement: for saving picks you need flags below after data request, however they share the same
        // request with data for location lists and this leads to following problem: we use these flags when user
        // selects is flag to be used on pick lists (it does not make any  sense to have such flags on location lists)
        // In fact, flags below are set during customer data import and they are there only because some business requirements
        // are expressed in terms of Storage Device Hardware model (e.g. Pick is forbidden if the Item is in location that
        // is behind containing coil. The only sane modelling options is that this properties are stored on stock location
        // but we also don'tt want to duplicate them on Assignment.
        public bool IsCoilStorageDevice { get; set; }

        public bool IsControlledStorageModule { get; set; }

        // these two properties are passed so repository decide which locations should be returned: with default storage
        // configuration | with persisted custom configuration
        public int StorageModuleOrder { get; set; }

        // Like with storage module order, groupings are defined by customer we are not persisting any of this (these
        // are not entities managed by mobile). We only receive them as implications from hw integration logic (that
        // decides which device configuration should we serve).
        public int? ManipulationGroupId { get; set; }

        /// <summary>
        /// GroupId is a separate value from ManipulationGroupId. Either may be null.
        /// </summary>
        public int? GroupId { get; set; }
    }
}

/*
 * Carries one flat row per device assignment, combining stock, device, item, vendor, service and
 * location data. The client's GetOrderingDeviceAssignmentsAsync returns a sequence of these rows.
 * No property has logic or a default beyond the C# type defaults.
 */
namespace Eldatix.TorvaNia.Stock.Administration.Client.Proxies
{
    public class OrderingDeviceAssignmentProxy
    {
        public string StockId
        {
            get;
            set;
        }

        public string StockName
        {
            get;
            set;
        }

        public string DeviceId
        {
            get;
            set;
        }

        public string DeviceName
        {
            get;
            set;
        }

        public string ItemId
        {
            get;
            set;
        }

        public string ItemName
        {
            get;
            set;
        }

        /// <summary>
        /// Nullable properties such as this one can tell "not set" apart from zero. The
        /// non-nullable IsSerialized, IsAssembly and PricePerPiece read as false or 0 when no value
        /// is assigned.
        /// </summary>
        public int? ItemType
        {
            get;
            set;
        }

        public bool IsSerialized
        {
            get;
            set;
        }

        public bool IsAssembly
        {
            get;
            set;
        }

        public string VendorId
        {
            get;
            set;
        }

        public string VendorOrderCode
        {
            get;
            set;
        }

        public int? PurchasePackageQuantity
        {
            get;
            set;
        }

        public string ManufacturerId
        {
            get;
            set;
        }

        public string ManufacturerItemId
        {
            get;
            set;
        }

        /// <summary>
        /// PricePerPiece is non-nullable while ServicePrice is nullable, so a missing item price
        /// shows up as 0 and a missing service price as null.
        /// </summary>
        public decimal PricePerPiece
        {
            get;
            set;
        }

        public string ServiceVendorId
        {
            get;
            set;
        }

        public string ServiceCode
        {
            get;
            set;
        }

        public decimal? ServicePrice
        {
            get;
            set;
        }

        /// <summary>
        /// MinQuantity and MaxQuantity are strings here but int? in
        /// OrderingLocationAssignmentProxy. Code that compares them must parse them first.
        /// </summary>
        public string MinQuantity
        {
            get;
            set;
        }

        public string MaxQuantity
        {
            get;
            set;
        }

        public string BackupLocation
        {
            get;
            set;
        }

        public int? TrayId
        {
            get;
            set;
        }

        /// <summary>
        /// All locations are held in one string, not a collection.
        /// </summary>
        public string Locations
        {
            get;
            set;
        }

        public bool LocationsDefinedInTraySpecification
        {
            get;
            set;
        }

        /// <summary>
        /// This property and SortDescending hold a field id and a direction flag rather than data
        /// about the assignment itself.
        /// </summary>
        public string FieldIdToSortBy
        {
            get;
            set;
        }

        public bool SortDescending
        {
            get;
            set;
        }
    }
}

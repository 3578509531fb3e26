/*
 * Holds the target database and collection for change tracking, the number of concurrent writes
 * and the entity type names to track, under the "ChangeTracking" section name.
 */
namespace Eldatix.TorvaNia.Configuration
{
    public sealed class ChangeTrackingSettings : Settings<ChangeTrackingSettings>
    {
        public static ChangeTrackingSettings Instance => _settings.Get();

        public ChangeTrackingSettings() : base("ChangeTracking", null, true) { }

        /// <summary>
        /// Database and Collection have no defaults and stay null until assigned.
        /// </summary>
        public string Database { get; set; }

        public string Collection { get; set; }

        /// <summary>
        /// Starts at 1, not at the int default of 0, when nothing assigns it.
        /// </summary>
        public int ConcurrentWritesCount { get; set; } = 1;

        /// <summary>
        /// These default entity type names are used until something assigns a different array.
        /// Assigning replaces the whole array, so a replacement must repeat any defaults it still
        /// needs.
        /// </summary>
        public string[] Entities { get; set; } = [
            "ProductAccessGroup",
            "User",
            "UserGroup",
            "Shift",
            "Manufacturer",
            "Vendor",
            "Currency",
            "ConsignmentInvoice",
            "ConsignmentInvoiceItem",
            "ConsignmentInvoiceSendStatus",
            "CustomId",
            "Order",
            "OrderSendStatus",
            "PurchaseOrderItem",
            "ScheduledCustomScript",
            "ScheduledScript",
            "ServiceListItem",
            "AssemblyItemRelation",
            "CostAllocationInstance",
            "CostAllocationDefinition",
            "CostAllocationLevel",
            "CostAllocationLevelType",
            "CostAllocationSet",
            "CustomField",
            "Device",
            "DeviceInformation",
            "Document",
            "Item",
            "ItemDeviceAssignment",
            "ItemLocationAssignment",
            "ItemTranslation",
            "PickList",
            "PickListItemRelation",
            "PickListUserRelation",
            "PickListUserGroupRelation",
            "PickListCARelation",
            "SerializedItemInstanceComment",
            "SerializedItemInstance",
            "ServiceList",
            "ServiceListItem",
            "SparePartRelation",
            "Stock",
            "StockLocation",
            "StorageDevice",
            "StorageModule",
            "TransferList",
            "TransferListItem"
        ];

        private static ChangeTrackingSettings _settings = new ChangeTrackingSettings();
    }
}

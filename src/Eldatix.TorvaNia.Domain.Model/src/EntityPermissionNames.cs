/*
 * Collects permission name strings for entity kinds as compile-time constants. Each value comes
 * from nameof, so it is exactly the constant's own identifier. For example, Stock holds "Stock"
 * and CostAllocationSet holds "CostAllocationSet".
 */
namespace Eldatix.TorvaNia.Domain.Model
{
    /// <summary>
    /// The class holds only constants. They are read through the type name, so no instance is
    /// needed.
    /// </summary>
    public class EntityPermissionNames
    {
        /// <summary>
        /// nameof ties each value to its identifier, so renaming a constant also changes the string
        /// it holds. Any stored or compared permission name spelled the old way then no longer
        /// matches.
        /// </summary>
        public const string Stock = nameof(Stock);
        public const string Device = nameof(Device);
        public const string StorageDevice = nameof(StorageDevice);
        public const string StorageModule = nameof(StorageModule);
        public const string StockLocation = nameof(StockLocation);
        public const string ServiceList = nameof(ServiceList);
        public const string TransferList = nameof(TransferList);
        public const string CostAllocationLevel = nameof(CostAllocationLevel);
        public const string CostAllocationDefinition = nameof(CostAllocationDefinition);
        public const string CostAllocationInstance = nameof(CostAllocationInstance);
        public const string CostAllocationSet = nameof(CostAllocationSet);
        public const string ServiceListItem = nameof(ServiceListItem);
        public const string TransferListItem = nameof(TransferListItem);
        public const string Item = nameof(Item);
        public const string PickList = nameof(PickList);
        public const string PickListItemRelation = nameof(PickListItemRelation);
        public const string Order = nameof(Order);
        public const string PurchaseOrderItem = nameof(PurchaseOrderItem);
        public const string Vendor = nameof(Vendor);
        public const string Manufacturer = nameof(Manufacturer);
        public const string AddressInformation = nameof(AddressInformation);
        public const string ContactPerson = nameof(ContactPerson);
        public const string Report = nameof(Report);
        public const string User = nameof(User);
        public const string UserGroup = nameof(UserGroup);
        public const string ProductAccessGroup = nameof(ProductAccessGroup);
        public const string ClientDataAccess = nameof(ClientDataAccess);
        public const string ClientProductAccessGroupAssignment = nameof(ClientProductAccessGroupAssignment);
        public const string QuantityRestrictionAssignment = nameof(QuantityRestrictionAssignment);
        public const string ExcludeListAssignment = nameof(ExcludeListAssignment);
        public const string IncludeListAssignment = nameof(IncludeListAssignment);
        public const string UserKey = nameof(UserKey);
        public const string Shift = nameof(Shift);
        public const string ScheduledScript = nameof(ScheduledScript);
        public const string ScheduledCustomScript = nameof(ScheduledCustomScript);
    }
}

using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Stock.Crosscutting;

namespace Eldatix.TorvaNia.Stock.Services
{
    /// <summary>
    /// The forms in which the validation services write StockEventSource events with their entities and
    /// operations. As the event source's own [NonEvent] helpers do, each one flattens its arguments to strings
    /// (entities and operations through ToString, lists joined with commas) and writes the event of the same
    /// name.
    /// </summary>
    internal static class StockEventSourceValidationExtensions
    {
        private static string Join<T>(IEnumerable<T> values) => values == null ? null : string.Join(",", values);

        public static void AlternativeItemSelfReference(this StockEventSource log, Operation operation, Item item)
            => log.AlternativeItemSelfReference(operation.ToString(), item.ToString());

        public static void CriticalLevelCannotBeNegativeNumber(this StockEventSource log, Operation operation, Item item)
            => log.CriticalLevelCannotBeNegativeNumber(operation.ToString(), item.ToString());

        public static void MinQuantityForServiceNot4Consumable(this StockEventSource log, Item item, Operation operation)
            => log.MinQuantityForServiceNot4Consumable(operation.ToString(), item.ToString());

        public static void MinQuantityForServiceNot4Assembly(this StockEventSource log, Item item, Operation operation)
            => log.MinQuantityForServiceNot4Assembly(operation.ToString(), item.ToString());

        public static void MinQuantityForServiceOutOfRange(this StockEventSource log, Item item, Operation operation)
            => log.MinQuantityForServiceOutOfRange(operation.ToString(), item.ToString());

        public static void VASCodeIsNotDefined(this StockEventSource log, Item item, Operation operation)
            => log.VASCodeIsNotDefined(operation.ToString(), item.ToString());

        public static void VASTypeCodeIsNotDefined(this StockEventSource log, Item item, Operation operation)
            => log.VASTypeCodeIsNotDefined(operation.ToString(), item.ToString());

        public static void VASCodeLengthExceeded(this StockEventSource log, Item item, Operation operation)
            => log.VASCodeLengthExceeded(operation.ToString(), item.ToString());

        public static void VASTypeCodeLengthExceeded(this StockEventSource log, Item item, Operation operation)
            => log.VASTypeCodeLengthExceeded(operation.ToString(), item.ToString());

        public static void VASContentLengthExceeded(this StockEventSource log, Item item, Operation operation)
            => log.VASContentLengthExceeded(operation.ToString(), item.ToString());

        public static void ToolLifeValuePositiveNumbersOnly(this StockEventSource log, int customerId, Operation operation, int? value, Item item)
            => log.ToolLifeValuePositiveNumbersOnly(customerId, operation.ToString(), value.ToString(), item.ToString());

        public static void CannotDeleteItemWithOrderOpened<T>(this StockEventSource log, Item item, IEnumerable<T> orders)
            => log.CannotDeleteItemWithOrderOpened(Operation.Delete.ToString(), item.ToString(), Join(orders));

        public static void CannotChangeStepOrderWithDefinedInstances(this StockEventSource log, CostAllocationLevel level)
            => log.CannotChangeStepOrderWithDefinedInstances(level.ToString());

        public static void CannotRemoveCostAllocationStepWithExistingInstances(this StockEventSource log, CostAllocationLevel level)
            => log.CannotRemoveCostAllocationStepWithExistingInstances(level.ToString());

        public static void MissingCostAllocationDefinitionForUnit(this StockEventSource log, string definitionId, CostAllocationInstance unit, Operation operation)
            => log.MissingCostAllocationDefinitionForUnit(operation.ToString(), definitionId, unit.ToString());

        public static void CostAllocationInstanceMustBeAssignedToHiearchyStep(this StockEventSource log, CostAllocationInstance unit, Operation operation)
            => log.CostAllocationInstanceMustBeAssignedToHiearchyStep(operation.ToString(), unit.ToString());

        public static void CostAllocationInstanceWithoutParentMustBeAssignedToTheFirstStep(this StockEventSource log, CostAllocationInstance unit, Operation operation)
            => log.CostAllocationInstanceWithoutParentMustBeAssignedToTheFirstStep(operation.ToString(), unit.ToString());

        public static void MissingCostAllocationParentUnit(this StockEventSource log, string unitId, CostAllocationInstance unit, Operation operation)
            => log.MissingCostAllocationParentUnit(operation.ToString(), unitId, unit.ToString());

        public static void ParentUnitLevelMustBeDirectlyBeforeCurrentUnitLevel(this StockEventSource log, CostAllocationInstance parentUnit, CostAllocationInstance unit, Operation operation)
            => log.ParentUnitLevelMustBeDirectlyBeforeCurrentUnitLevel(operation.ToString(), parentUnit.ToString(), unit.ToString());

        public static void CannotDeleteDeviceWithExistingServiceList<T>(this StockEventSource log, Device device, IEnumerable<T> serviceLists)
            => log.CannotDeleteDeviceWithExistingServiceList(Operation.Delete.ToString(), device.ToString(), Join(serviceLists));

        public static void CannotDeleteDeviceWithExistingTranferList<T>(this StockEventSource log, Device device, IEnumerable<T> transferLists)
            => log.CannotDeleteDeviceWithExistingTranferList(Operation.Delete.ToString(), device.ToString(), Join(transferLists));

        public static void CannotDeleteStockWithExistingServiceList<T>(this StockEventSource log, Stock stock, IEnumerable<T> serviceLists)
            => log.CannotDeleteStockWithExistingServiceList(Operation.Delete.ToString(), stock.ToString(), Join(serviceLists));

        public static void CannotDeleteStockWithExistingTranferList<T>(this StockEventSource log, Stock stock, IEnumerable<T> transferLists)
            => log.CannotDeleteStockWithExistingTranferList(Operation.Delete.ToString(), stock.ToString(), Join(transferLists));

        public static void CannotDeleteStockWithOrderOpened<T>(this StockEventSource log, Stock stock, IEnumerable<T> orders)
            => log.CannotDeleteStockWithOrderOpened(Operation.Delete.ToString(), stock.ToString(), Join(orders));

        public static void MinQuantityCannotBeNegativeNumber(this StockEventSource log, ItemDeviceAssignment assignment, Operation operation)
            => log.MinQuantityCannotBeNegativeNumber(operation.ToString(), assignment.ToString(), assignment.MinQuantity.ToString());

        public static void MaxQuantityCannotBeNegativeNumber(this StockEventSource log, ItemDeviceAssignment assignment, Operation operation)
            => log.MaxQuantityCannotBeNegativeNumber(operation.ToString(), assignment.ToString(), assignment.MaxQuantity.ToString());

        public static void OrderPointCannotBeNegativeNumber(this StockEventSource log, ItemDeviceAssignment assignment, Operation operation)
            => log.OrderPointCannotBeNegativeNumber(operation.ToString(), assignment.ToString(), assignment.OrderPoint.ToString());

        public static void MinQuantityCannotBeSetForNotDurableItem(this StockEventSource log, ItemDeviceAssignment assignment, Operation operation)
            => log.MinQuantityCannotBeSetForNotDurableItem(operation.ToString(), assignment.ToString(), assignment.MinQuantity.ToString());

        public static void MinQuantityMustBeSetForDurableItem(this StockEventSource log, ItemDeviceAssignment assignment, Operation operation)
            => log.MinQuantityMustBeSetForDurableItem(operation.ToString(), assignment.ToString(), assignment.MinQuantity.ToString());

        public static void MaxQuantityMustBeGreaterThanMinQuantity(this StockEventSource log, ItemDeviceAssignment assignment, Operation operation)
            => log.MaxQuantityMustBeGreaterThanMinQuantity(operation.ToString(), assignment.ToString());

        public static void MaxQuantityMustBeGreaterThanOrderPoint(this StockEventSource log, ItemDeviceAssignment assignment, Operation operation)
            => log.MaxQuantityMustBeGreaterThanOrderPoint(operation.ToString(), assignment.ToString());

        public static void CannotOrderAssemblyItemDirectlyToSatellite(this StockEventSource log, Operation operation, ItemDeviceAssignment assignment)
            => log.CannotOrderAssemblyItemDirectlyToSatellite(operation.ToString(), assignment.ToString());

        public static void CannotAssignObsoleteItem(this StockEventSource log, ItemLocationAssignment assignment, Operation operation)
            => log.CannotAssignObsoleteItem(operation.ToString(), assignment.ItemId, assignment.ToString());

        /// <summary>
        /// The event source holds no event of this name, so it is written as a self-describing event.
        /// </summary>
        public static void CannotDeleteAssignmentWithQuantityGreaterThanZero(this StockEventSource log, Eldatix.TorvaNia.Stock.Contracts.IItemLocationAssignment assignment)
            => log.Write(nameof(CannotDeleteAssignmentWithQuantityGreaterThanZero), new { Operation = Operation.Delete.ToString(), Assignment = assignment.ToString(), assignment.Quantity });

        public static void CannotMoveAssignmentWithQuantityGreaterThanZero(this StockEventSource log, Eldatix.TorvaNia.Stock.Contracts.IItemLocationAssignment assignment)
            => log.Write(nameof(CannotMoveAssignmentWithQuantityGreaterThanZero), new { Operation = Operation.Update.ToString(), Assignment = assignment.ToString(), assignment.Quantity });

        public static void MaxQuantityCannotBeLessOrEqualThanZero(this StockEventSource log, ItemLocationAssignment assignment, Operation operation)
            => log.MaxQuantityCannotBeLessOrEqualThanZero(operation.ToString(), assignment.ToString(), assignment.MaxQuantity.ToString());

        public static void SerializedItemInstanceAlreadyExistInServiceList(this StockEventSource log, ServiceListItem listItem, Operation operation)
            => log.SerializedItemInstanceAlreadyExistInServiceList(operation.ToString(), listItem.ItemId, listItem.SerialNumber, listItem.ServiceListId);

        public static void SerializedItemDocumentsMustHaveStreams(this StockEventSource log, int customerId, SerializedItemDocument document)
            => log.SerializedItemDocumentsMustHaveStreams(customerId, document.ToString());

        public static void MaximumFileSizeExceeded(this StockEventSource log, int customerId, SerializedItemDocument document, int sizeInBytes)
            => log.MaximumFileSizeExceeded(customerId, document.ToString(), sizeInBytes);

        public static void SerializedItemInstanceReferenceCannotBeChanged(this StockEventSource log, int customerId, SerializedItemDocument document)
            => log.SerializedItemInstanceReferenceCannotBeChanged(customerId, document.ToString());

        public static void CannotChangeItemTranslationItemId(this StockEventSource log, Operation operation, ItemTranslation entity, string newValue)
            => log.CannotChangeItemTranslationItemId(Security.UserExtensions.GetCustomerId(System.Threading.Thread.CurrentPrincipal), operation.ToString(), entity.ToString(), newValue);

        public static void PortNumberIsMissing(this StockEventSource log, Operation operation, StorageDevice storageDevice)
            => log.PortNumberIsMissing(operation.ToString(), storageDevice.ToString());

        public static void StorageModuleWithInvalidDimension(this StockEventSource log, StorageModule storageModule, Range dimension, Operation operation)
            => log.StorageModuleWithInvalidDimension(operation.ToString(), storageModule.ToString(), dimension.ToString());

        public static void ApexDeviceWithSerialNoDoesNotExist(this StockEventSource log, StorageDevice storageDevice)
            => log.ApexDeviceWithSerialNoDoesNotExist(storageDevice.SerialNumber, storageDevice.ToString());

        public static void MultipleStorageDevicesWithSameSerialNumber(this StockEventSource log, StorageDevice storageDevice, Operation operation)
            => log.MultipleStorageDevicesWithSameSerialNumber(operation.ToString(), storageDevice.Id, storageDevice.SerialNumber);
    }
}

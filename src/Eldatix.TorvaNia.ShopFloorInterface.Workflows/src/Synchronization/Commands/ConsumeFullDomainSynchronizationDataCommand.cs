/*
 * Turns a downloaded full synchronization payload into the local entity stores for one customer
 * and device. The constructor passes the context, identifiers, HTTP client, data-id provider and
 * consumer callback to ConsumeSynchronizationDataCommand, and keeps its own typed copies for
 * parsing. ParseSynchronizationData overrides the base class's stream hook. It hands the storage
 * of each entity set in FullSynchronizationContext to one FullSynchronizationDataTransferContext,
 * lets that context read the stream, and then logs what was parsed.
 */
using System.IO;
using Eldatix.TorvaNia.Synchronization.Infrastructure;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Contexts;
using Eldatix.TorvaNia.Stock.Crosscutting;
using System;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands
{
    internal class ConsumeFullDomainSynchronizationDataCommand : ConsumeSynchronizationDataCommand
    {
        /// <summary>
        /// Typed reference to the same context given to the base, needed here to reach the
        /// entity-set properties whose storages receive the parsed data.
        /// </summary>
        private readonly FullSynchronizationContext _context;
        /// <summary>
        /// This class uses the customer and device identifiers only to tag the parse log event.
        /// </summary>
        private readonly int _customerId;
        private readonly string _deviceId;

        /// <summary>
        /// All six arguments go unchanged to the base constructor, and three of them are also
        /// stored below for use in ParseSynchronizationData.
        /// </summary>
        public ConsumeFullDomainSynchronizationDataCommand(FullSynchronizationContext context, int customerId, string deviceId, ISynchronizationHttpClient client, System.Func<string> dataIdProvider, System.Action<long> dataConsumer)
            : base(context, customerId, deviceId, client, dataIdProvider, dataConsumer)
        {
            _context = context;
            _customerId = customerId;
            _deviceId = deviceId;
        }

        /// <summary>
        /// Nothing here catches exceptions, so a failure while building the transfer context or
        /// deserializing goes to the caller and the log event is skipped.
        /// </summary>
        protected override void ParseSynchronizationData(Stream stream)
        {
            // The storages are passed by position, so a new entity set in
            // FullSynchronizationContext must go in at the matching position here and in the
            // FullSynchronizationDataTransferContext constructor, or its data is not filled.
            var data = new FullSynchronizationDataTransferContext(
                        _context.Stocks.GetStorage(),
                        _context.Devices.GetStorage(),
                        _context.StorageDevices.GetStorage(),
                        _context.StorageModules.GetStorage(),
                        _context.StockLocations.GetStorage(),
                        _context.ItemDeviceAssignments.GetStorage(),
                        _context.ItemLocationAssignments.GetStorage(),
                        _context.Items.GetStorage(),
                        _context.CostAllocationSets.GetStorage(),
                        _context.CostAllocationDefinitions.GetStorage(),
                        _context.CostAllocationLevelTypes.GetStorage(),
                        _context.CostAllocationLevels.GetStorage(),
                        _context.CostAllocationInstances.GetStorage(),
                        _context.CostAllocationStructures.GetStorage(),
                        _context.Customers.GetStorage(),
                        _context.Users.GetStorage(),
                        _context.UserGroups.GetStorage(),
                        _context.UserKeys.GetStorage(),
                        _context.Permissions.GetStorage(),
                        _context.StockAcls.GetStorage(),
                        _context.DeviceAcls.GetStorage(),
                        _context.StorageDeviceAcls.GetStorage(),
                        _context.ItemAcls.GetStorage(),
                        _context.CostAllocationSetAcls.GetStorage(),
                        _context.EntityPermissions.GetStorage(),
                        _context.ShopFlorPrivileges.GetStorage(),
                        _context.ItemActionLists.GetStorage(),
                        _context.ItemActionListAcls.GetStorage(),
                        _context.ItemActions.GetStorage(),
                        _context.SerializedItemInstances.GetStorage(),
                        _context.SerializedItemDocuments.GetStorage(),
                        _context.SerializedItemInstanceComments.GetStorage(),
                        _context.SparePartRelations.GetStorage(),
                        _context.PickQuantityRestrictions.GetStorage(),
                        _context.TimePeriodQuantityRestrictions.GetStorage(),
                        _context.ShiftQuantityRestrictions.GetStorage(),
                        _context.StockSettings.GetStorage(),
                        _context.AccessControlSettings.GetStorage(),
                        _context.Documents.GetStorage(),
                        _context.ItemCategories.GetStorage(),
                        _context.VendorSettings.GetStorage(),
                        _context.ManufacturerSettings.GetStorage(),
                        _context.TranslationEntrySettings.GetStorage(),
                        _context.ItemTranslationSettings.GetStorage(),
                        _context.ItemNotifications.GetStorage(),
                        _context.CodeEntities.GetStorage(),
                        _context.AssemblyItemRelations.GetStorage(),
                        _context.Picks.GetStorage(),
                        _context.PickCostAllocations.GetStorage(),
                        _context.ReturnedQuantities.GetStorage(),
                        _context.CustomFields.GetStorage(),
                        _context.CustomFieldListItems.GetStorage(),
                        _context.ItemCustomFieldValues.GetStorage(),
                        _context.StockCustomFieldValues.GetStorage(),
                        _context.SerializedItemInstanceCustomFieldValues.GetStorage(),
                        _context.PickLists.GetStorage(),
                        _context.PickListItems.GetStorage(),
                        _context.PickListCAs.GetStorage(),
                        _context.PickListUsers.GetStorage(),
                        _context.PickListUserGroups.GetStorage()
                        );
            // Uses the single-argument overload, unlike the images command, which passes an
            // explicit Diff format.
            data.Deserialize(stream);
            // Runs only after deserialization returns, and logs the customer, the device and the
            // transfer context's ToString text as a summary of the parsed content.
            StockEventSource.DailyUseInstanceLog.SynchronizationDataParsed(_customerId, _deviceId, data.ToString());
        }
    }
}

/*
 * Loads a downloaded synchronization stream into the storages of a shared synchronization context
 * and then tidies what was loaded. The base command drives the run and calls the parsing override,
 * where one transfer context bound to every context storage deserializes the stream and logs a
 * summary. After base.OnExecute returns, cost allocation instances and then item categories are
 * rebuilt so that each parent comes before its children. Device statuses left in request states
 * are then settled. Every step checks the cancellation token, so a cancelled run stops between or
 * inside these passes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Synchronization;
using Eldatix.TorvaNia.Tasks;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Synchronization.DailyUse;
using Eldatix.TorvaNia.Synchronization.Infrastructure;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Notifications.Client;
using Eldatix.TorvaNia.Events.Contracts;
using Eldatix.TorvaNia.Stock.DailyUse.Controllers;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.AccessControl.DailyUse.Controllers;
using Eldatix.TorvaNia.AccessControl;
using Eldatix.TorvaNia.AccessControl.DailyUse;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Events.Client;
using Eldatix.TorvaNia.AccessControl.DailyUse.Client;
using Eldatix.TorvaNia.Stock.Services;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands
{
    internal class ConsumeSynchronizationDataCommand : DownloadAndParseSynchronizationDataCommand
    {
        /// <summary>
        /// Shared context whose collections are filled by parsing and then reordered or updated in
        /// place by the later steps.
        /// </summary>
        private readonly SynchronizationContext _context;
        /// <summary>
        /// Used only to tag the parsed-data log entry, together with the device id.
        /// </summary>
        private readonly int _customerId;
        private readonly string _deviceId;

        /// <summary>
        /// The client, data id provider and data consumer go to the base command unchanged; this
        /// class keeps only the context and the two log identifiers.
        /// </summary>
        public ConsumeSynchronizationDataCommand(SynchronizationContext context, int customerId, string deviceId,
            ISynchronizationHttpClient client, Func<string> dataIdProvider, Action<long> dataConsumer)
            : base(client, dataIdProvider, dataConsumer)
        {
            _context = context;
            _customerId = customerId;
            _deviceId = deviceId;
        }

        /// <summary>
        /// Override called by the base command with the downloaded stream; its result is the filled
        /// context storages, not a return value.
        /// </summary>
        protected override void ParseSynchronizationData(Stream stream)
        {
            // Arguments are positional, so a new synchronized collection needs its storage
            // inserted at the matching place in this list.
            var transferContext = new SynchronizationDataTransferContext(_context.Stocks.GetStorage(), _context.Devices.GetStorage(),
                _context.StorageDevices.GetStorage(), _context.StorageModules.GetStorage(),
                _context.StockLocations.GetStorage(), _context.ItemDeviceAssignments.GetStorage(),
                _context.ItemLocationAssignments.GetStorage(), _context.Items.GetStorage(),
                _context.CostAllocationSets.GetStorage(), _context.CostAllocationDefinitions.GetStorage(), _context.CostAllocationLevelTypes.GetStorage(),
                _context.CostAllocationLevels.GetStorage(), _context.CostAllocationInstances.GetStorage(), _context.CostAllocationStructures.GetStorage(),
                _context.Customers.GetStorage(), _context.Users.GetStorage(), _context.UserGroups.GetStorage(), _context.UserKeys.GetStorage(),
                _context.Permissions.GetStorage(), _context.StockAcls.GetStorage(), _context.DeviceAcls.GetStorage(), _context.StorageDeviceAcls.GetStorage(),
                _context.ItemAcls.GetStorage(), _context.CostAllocationSetAcls.GetStorage(), _context.EntityPermissions.GetStorage(),
                _context.ShopFlorPrivileges.GetStorage(), _context.ItemActionLists.GetStorage(), _context.ItemActionListAcls.GetStorage(),
                _context.ItemActions.GetStorage(), _context.SerializedItemInstances.GetStorage(), _context.SerializedItemDocuments.GetStorage(),
                _context.SerializedItemInstanceComments.GetStorage(), _context.SparePartRelations.GetStorage(), _context.PickQuantityRestrictions.GetStorage(),
                _context.TimePeriodQuantityRestrictions.GetStorage(), _context.ShiftQuantityRestrictions.GetStorage(),
                _context.StockSettings.GetStorage(), _context.AccessControlSettings.GetStorage(), _context.Documents.GetStorage(), _context.ItemCategories.GetStorage(),
                _context.VendorSettings.GetStorage(), _context.ManufacturerSettings.GetStorage(), _context.TranslationEntrySettings.GetStorage(),
                _context.ItemTranslationSettings.GetStorage(), _context.ItemNotifications.GetStorage(), _context.CodeEntities.GetStorage(),
                _context.AssemblyItemRelations.GetStorage(), _context.Picks.GetStorage(), _context.PickCostAllocations.GetStorage(), _context.ReturnedQuantities.GetStorage(),
                _context.CustomFields.GetStorage(), _context.CustomFieldListItems.GetStorage(), _context.ItemCustomFieldValues.GetStorage(),
                _context.StockCustomFieldValues.GetStorage(), _context.SerializedItemInstanceCustomFieldValues.GetStorage());

            // Deserializing writes the records into the storages passed above, which back the
            // context collections read by the later steps.
            transferContext.Deserialize(stream);
            // The transfer context's string form is logged as the summary of what was parsed.
            StockEventSource.DailyUseInstanceLog.SynchronizationDataParsed(_customerId, _deviceId, transferContext.ToString());
        }

        protected override void OnExecute()
        {
            // Download and parsing run first, so the steps below see the freshly loaded data.
            base.OnExecute();

            // Reordering comes before the status pass, and cost allocation instances are handled
            // before item categories.
            ReorderCostAllocationInstances();
            ReorderItemCategories();
            SetCorrectDeviceStatus();
        }

        /// <summary>
        /// Set appropriate device status in case of status data version conflict
        /// </summary>
        private void SetCorrectDeviceStatus()
        {
            // Checked once before looping so an already cancelled run leaves the devices
            // untouched.
            Token.ThrowIfCancellationRequested();
            // A null device collection is treated as empty.
            foreach (var device in _context.Devices ?? Enumerable.Empty<Device>())
            {
                Token.ThrowIfCancellationRequested();
                // RequestReceived and Undefined become Active, and RequestAwaitingAccept becomes
                // RequestAccepted. Null devices, devices without information and all other
                // statuses are left as they are.
                if (device != null && device.DeviceInformation?.Status == DeviceStatus.RequestReceived)
                {
                    device.DeviceInformation.Status = DeviceStatus.Active;
                }
                else
                if (device != null && device.DeviceInformation?.Status == DeviceStatus.RequestAwaitingAccept)
                {
                    device.DeviceInformation.Status = DeviceStatus.RequestAccepted;
                }
                else
                if (device != null && device.DeviceInformation?.Status == DeviceStatus.Undefined)
                {
                    device.DeviceInformation.Status = DeviceStatus.Active;
                }
            }
        }

        /// <summary>
        /// Order cost allocation instances so that parents precede their children
        /// </summary>
        private void ReorderCostAllocationInstances()
        {
            Token.ThrowIfCancellationRequested();

            // Snapshot first, then clear, so the collection can be refilled in dependency order by
            // the passes below.
            var units = _context.CostAllocationInstances.ToList();
            _context.CostAllocationInstances.Clear();

            // A parent id outside this set is treated as if there were no parent, so such a unit
            // counts as a root.
            var allIds = new HashSet<int>(units.Select(unit => unit.InternalId));
            var existingIds = new HashSet<int>();

            while (units.Any())
            {
                Token.ThrowIfCancellationRequested();

                // Each pass takes the units whose parent is missing, outside the set or already
                // emitted. Example: A(1, no parent), B(2, parent 1), C(3, parent 2), D(4, parent
                // 99). Pass one yields A and D, pass two yields B and pass three yields C, giving
                // A, D, B, C.
                var sortedUnits = units.Where(item =>
                {
                    if (item.InternalParentId.HasValue)
                    {
                        if (allIds.Contains(item.InternalParentId.Value))
                        {
                            if (!existingIds.Contains(item.InternalParentId.Value))
                            {
                                return false;
                            }
                        }
                    }

                    return true;
                }).ToArray();

                // Units from one pass are appended in their existing relative order.
                _context.CostAllocationInstances.AddRange(sortedUnits);

                foreach (var sortedUnit in sortedUnits)
                {
                    Token.ThrowIfCancellationRequested();
                    // Ids are recorded only after the pass is materialized by ToArray, so a child
                    // is never picked in the same pass as its parent.
                    existingIds.Add(sortedUnit.InternalId);
                    units.Remove(sortedUnit);
                }
            }
        }

        /// <summary>
        /// Order item categories so that parents precede their children
        /// </summary>
        private void ReorderItemCategories()
        {
            Token.ThrowIfCancellationRequested();

            // Same pass-by-pass ordering as for cost allocation instances, keyed on
            // ParentInternalId.
            var itemCategories = _context.ItemCategories.ToList();
            _context.ItemCategories.Clear();

            // Categories whose parent id is not among the loaded categories are placed as roots in
            // the first pass.
            var allIds = new HashSet<int>(itemCategories.Select(itemCategory => itemCategory.InternalId));
            var existingIds = new HashSet<int>();

            while (itemCategories.Any())
            {
                Token.ThrowIfCancellationRequested();

                // A category qualifies once its parent is absent, unknown or already placed in an
                // earlier pass.
                var sortedItemCategories = itemCategories.Where(item =>
                {
                    if (item.ParentInternalId.HasValue)
                    {
                        if (allIds.Contains(item.ParentInternalId.Value))
                        {
                            if (!existingIds.Contains(item.ParentInternalId.Value))
                            {
                                return false;
                            }
                        }
                    }

                    return true;
                }).ToArray();

                _context.ItemCategories.AddRange(sortedItemCategories);

                foreach (var sortedItemCategory in sortedItemCategories)
                {
                    Token.ThrowIfCancellationRequested();
                    // Marking placed ids lets their children qualify in the next pass, and
                    // removing them shrinks the list until the loop ends.
                    existingIds.Add(sortedItemCategory.InternalId);
                    itemCategories.Remove(sortedItemCategory);
                }
            }
        }
    }
}

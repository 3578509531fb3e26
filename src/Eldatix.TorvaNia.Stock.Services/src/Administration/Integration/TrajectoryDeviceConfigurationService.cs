/*
 * Sets up and tears down Apex configuration for a storage device. Setup handles each stock
 * location in turn: it ensures a product exists, then an allocation instance under the shared
 * "Temporary Users" dispense rule, assigns that rule to the site once, and sets access limits. It
 * then sends item-to-position assignments in batches of ten. Removal deletes each location's
 * allocation instance and then resynchronizes device access. Most steps look objects up before
 * creating them, or treat "already exists" exceptions as success, so running setup again tolerates
 * objects left by an earlier run. The API clients are created from the factory only on first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Extensions;
using Eldatix.TorvaNia.Integration.Apex.Client.Contracts;
using Eldatix.TorvaNia.Integration.Apex.Client.Exceptions;
using Eldatix.TorvaNia.Integration.Apex.Client.Models;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Integration;
using Eldatix.TorvaNia.Stock.Contracts.Integration;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.Integration;

namespace Eldatix.TorvaNia.Stock.Services.Administration.Integration
{
    public sealed class TrajectoryDeviceConfigurationService : ITrajectoryDeviceConfigurationService
    {
        /// <summary>
        /// Rules and allocation codes are found by these names, so changing a value makes later
        /// runs create new objects instead of finding the existing ones.
        /// </summary>
        private const string DispenseRulePrompt = "Dispense";
        private const string LocationsRestrictionsCostAllocationName = "Locations restrictions";
        private const string TemporaryUsersRuleName = "Temporary Users";

        private readonly ITrajectoryDeviceAccessService _trajectoryDeviceAccessService;
        /// <summary>
        /// Lazy defers client creation to first use; the early returns for skipped manufacturers
        /// therefore create no clients.
        /// </summary>
        private readonly Lazy<IRulesApiClient> _rulesClientLazy;
        private readonly Lazy<IProductsApiClient> _productsClientLazy;
        private readonly Lazy<IDevicesApiClient> _devicesClientLazy;
        private readonly Lazy<IDeviceAccessApiClient> _deviceAccessClientLazy;

        private IRulesApiClient RulesClient => _rulesClientLazy.Value;
        private IProductsApiClient ProductsClient => _productsClientLazy.Value;
        private IDevicesApiClient DevicesClient => _devicesClientLazy.Value;
        private IDeviceAccessApiClient DeviceAccessClient => _deviceAccessClientLazy.Value;

        public TrajectoryDeviceConfigurationService(
            ITrajectoryDeviceAccessService trajectoryDeviceAccessService,
            IApexApiClientFactory apexClientFactory)
        {
            _trajectoryDeviceAccessService = trajectoryDeviceAccessService;
            _rulesClientLazy = new Lazy<IRulesApiClient>(apexClientFactory.CreateRulesClient);
            _productsClientLazy = new Lazy<IProductsApiClient>(apexClientFactory.CreateProductsClient);
            _devicesClientLazy = new Lazy<IDevicesApiClient>(apexClientFactory.CreateDevicesClient);
            _deviceAccessClientLazy = new Lazy<IDeviceAccessApiClient>(apexClientFactory.CreateDeviceAccessClient);
        }
        /// <summary>
        /// Builds the allocation instance description; for customer 12 and storage device "A1" it
        /// yields "(for customer: 12, storage device: A1)".
        /// </summary>
        private static string GetSupportDescription(StorageDevice storageDevice)
        {
            return $"(for customer: {storageDevice.CustomerId}, storage device: {storageDevice.Name})";
        }
        /// <summary>
        /// Only "Axcess" is skipped here; there is no Apex-family check, unlike setup. The dispense
        /// rule lookup can itself create the rule and its allocation code.
        /// </summary>
        public async Task RemoveDeviceConfigurationAsync(StorageDevice storageDevice)
        {
            if (storageDevice.Manufacturer == "Axcess")
            {
                return;
            }

            (_, string allocationCodeId) = await GetOrCreateDispenseRuleAsync().ConfigureAwait(false);

            foreach (StockLocation stockLocation in storageDevice.StockLocations)
            {
                // The product id is derived with the same helper setup uses, so removal finds the
                // instances setup named after that id. SingleOrDefault throws if more than one
                // instance has the name.
                string productId = TrajectoryHelpers.GetProductId(storageDevice, stockLocation);

                var allocationInstances = await RulesClient.GetAllocationInstancesAsync(allocationCodeId, productId).ConfigureAwait(false);
                string allocationInstanceId = allocationInstances.SingleOrDefault();

                if (!string.IsNullOrEmpty(allocationInstanceId))
                {
                    await RulesClient.DeleteAllocationInstanceAsync(allocationCodeId, allocationInstanceId).ConfigureAwait(false);
                }
            }

            // Access is resynchronized only after every location's instance has been deleted.
            await _trajectoryDeviceAccessService.SynchronizeDeviceAccessAsync(storageDevice.Id).ConfigureAwait(false);
        }

        public async Task SetupDeviceAsync(StorageDevice storageDevice)
        {
            if (!StorageDeviceType.IsApexFamily(storageDevice.Manufacturer))
            {
                return;
            }

            // Axcess devices pass the Apex-family check but are still skipped, the same as in
            // removal.
            if (storageDevice.Manufacturer == "Axcess")
            {
                return;
            }

            DeviceInfo deviceInfo = await DevicesClient.GetDeviceInfoAsync(storageDevice.SerialNumber).ConfigureAwait(false);

            // Positions are keyed by number; a position with no entry yields an empty sequence,
            // which later counts as quantity 0.
            var currentPositions = (await DevicesClient.GetPositionsAsync(storageDevice.SerialNumber).ConfigureAwait(false)).ToLookup(x => x.Position);

            string siteId = deviceInfo.SiteId;

            (string ruleId, string allocationCodeId) = await GetOrCreateDispenseRuleAsync().ConfigureAwait(false);

            // The site rule is assigned at most once, on the first location; a device with no
            // locations never triggers the assignment. The id is only used as this "done" marker.
            string torvaNiaDispenseSiteRuleId = null;

            var itemPositionAssignments = new List<ItemPositionAssignment>();

            foreach (StockLocation stockLocation in storageDevice.StockLocations)
            {
                string productId = await GetOrCreateProductAsync(siteId, null, storageDevice, stockLocation).ConfigureAwait(false);

                // The allocation instance is named after the product id, with the location id
                // without schema as its number.
                string allocationInstanceId = await GetOrCreateAllocationInstanceAsync(allocationCodeId, productId, stockLocation.GetIdWithoutSchema(), GetSupportDescription(storageDevice)).ConfigureAwait(false);

                if (torvaNiaDispenseSiteRuleId == null)
                {
                    torvaNiaDispenseSiteRuleId = await GetOrAssignRuleToSiteAsync(siteId, ruleId).ConfigureAwait(false);
                }

                await SetupAccessAsync(stockLocation, siteId, allocationInstanceId, productId).ConfigureAwait(false);

                itemPositionAssignments.Add(GetItemPositionAssignment(stockLocation, productId, currentPositions));
            }

            // Assignments are sent ten at a time and each sent chunk is removed from the list; for
            // 23 assignments that gives calls of 10, 10 and 3. If a call throws, the remaining
            // assignments are not sent.
            while (itemPositionAssignments?.Any() == true)
            {
                var chunk = itemPositionAssignments.Take(10).ToArray();

                await ProductsClient.AssignItemsToLocationsAsync(storageDevice.SerialNumber, chunk).ConfigureAwait(false);

                itemPositionAssignments.RemoveRange(0, chunk.Length);
            }
        }

        /// <summary>
        /// Position comes from the location's Z value, which must be set. QuantityChange tops the
        /// position up to 4999: a current quantity of 120 gives 4879, and an unknown position gives
        /// 4999.
        /// </summary>
        private ItemPositionAssignment GetItemPositionAssignment(StockLocation stockLocation, string productId, ILookup<int, PositionInfo> currentPositions)
        {
            var assignment = new ItemPositionAssignment
            {
                Position = stockLocation.Z.Value,
                ProductId = productId,
                QuantityChange = 4999 - (currentPositions[stockLocation.Z.Value].FirstOrDefault()?.Quantity ?? 0),
            };

            if (stockLocation.StorageDevice.Manufacturer == "MegaStore")
            {
                // The module address is split on '@' into position group id and enclosure id, for
                // example "G1@E2" gives "G1" and "E2". An address with no '@' throws, and any
                // parts after the second are ignored.
                var positionGroup = stockLocation.StorageModule.Address.Split('@');
                assignment.PositionGroupId = positionGroup[0];
                assignment.EnclosureId = positionGroup[1];
            }

            return assignment;
        }

        private async Task SetupAccessAsync(StockLocation stockLocation, string siteId, string allocationInstanceId, string productId)
        {
            // Devices other than MegaStore get two limits: 0 as the instance's default, then -1
            // for this product. Each "already exists" exception is logged and setup continues.
            if (stockLocation.StorageDevice.Manufacturer != "MegaStore")
            {
                try
                {
                    await DeviceAccessClient.SetProductDefaultQuantityLimitAsync(siteId, allocationInstanceId, 0).ConfigureAwait(false);
                }
                catch (DefaultProductAccessAlreadyExistsException)
                {
                    StockEventSource.AdministrationLog.ApexDefaultProductAccessAlreadyExists(stockLocation.CustomerId.GetValueOrDefault(), productId);
                }

                try
                {
                    await DeviceAccessClient.SetProductQuantityLimitAsync(siteId, allocationInstanceId, productId, -1).ConfigureAwait(false);
                }
                catch (ProductAccessAlreadyExistsException)
                {
                    StockEventSource.AdministrationLog.ApexProductAccessAlreadyExists(stockLocation.CustomerId.GetValueOrDefault(), productId);
                }
            }
            else
            {
                // MegaStore devices instead get position group access, using the same address
                // split as the position assignment.
                var positionGroup = stockLocation.StorageModule.Address.Split('@');
                var positionGroupAccess = new PositionGroup { Id = positionGroup[0], EnclosureId = positionGroup[1] };

                try
                {
                    await DeviceAccessClient.CreatePositionGroupAccessAsync(stockLocation.StorageDevice.SerialNumber, allocationInstanceId, new[] { positionGroupAccess }).ConfigureAwait(false);
                }
                catch (PositionGroupControlAlreadyExists)
                {
                    StockEventSource.AdministrationLog.ApexPositionGroupControlAlreadyExists(stockLocation.CustomerId.GetValueOrDefault(), stockLocation.StorageModule.Address);
                }
            }
        }

        /// <summary>
        /// Looks up the instance by name and creates it only if none exists. If creation reports it
        /// already exists, the list is read again; Single then needs exactly one match and throws
        /// otherwise.
        /// </summary>
        public async Task<string> GetOrCreateAllocationInstanceAsync(string allocationCodeId, string name, string number, string description)
        {
            var instances = await RulesClient.GetAllocationInstancesAsync(allocationCodeId, name).ConfigureAwait(false);

            string allocationInstanceId = instances.SingleOrDefault();

            if (string.IsNullOrEmpty(allocationInstanceId))
            {
                try
                {
                    allocationInstanceId = await RulesClient.CreateAllocationInstanceAsync(allocationCodeId, name, number, description).ConfigureAwait(false);
                }
                catch (AllocationInstanceAlreadyExistsException)
                {
                    instances = await RulesClient.GetAllocationInstancesAsync(allocationCodeId, name).ConfigureAwait(false);
                    allocationInstanceId = instances.Single();
                }
            }

            return allocationInstanceId;
        }

        /// <summary>
        /// Finds the "Temporary Users" rule by name. If it is missing, both the rule and its
        /// restriction allocation code are created. If it exists, its allocation codes are read and
        /// Single requires exactly one.
        /// </summary>
        private async Task<(string RuleId, string AllocationCodeId)> GetOrCreateDispenseRuleAsync()
        {
            var rules = await RulesClient.GetDispenseRuleAsync(TemporaryUsersRuleName).ConfigureAwait(false);

            string temporaryUsersDispenseRuleId = rules.SingleOrDefault();
            string allocationCodeId;
            if (string.IsNullOrEmpty(temporaryUsersDispenseRuleId))
            {
                temporaryUsersDispenseRuleId = await RulesClient.CreateDispenseRuleAsync(TemporaryUsersRuleName, null, DispenseRulePrompt, false).ConfigureAwait(false);
                allocationCodeId = await RulesClient.CreateRestrictionAllocationCodeAsync(temporaryUsersDispenseRuleId, LocationsRestrictionsCostAllocationName, null).ConfigureAwait(false);
            }
            else
            {
                var allocationCodes = await RulesClient.GetRestrictionAllocationCodeAsync(temporaryUsersDispenseRuleId).ConfigureAwait(false);
                allocationCodeId = allocationCodes.Single();
            }

            return (temporaryUsersDispenseRuleId, allocationCodeId);
        }

        /// <summary>
        /// Looks for the site's rule entry by name and assigns the rule only if none is found.
        /// After RuleAlreadyAssignedException the list is re-read, and the result can still be null
        /// if no matching entry appears.
        /// </summary>
        private async Task<string> GetOrAssignRuleToSiteAsync(string siteId, string ruleId)
        {
            var rules = await RulesClient.GetDispenseSiteRulesAsync(siteId).ConfigureAwait(false);

            string siteRuleId = rules.SingleOrDefault(x => x.RuleName == TemporaryUsersRuleName)?.SiteRuleId;

            if (string.IsNullOrEmpty(siteRuleId))
            {
                try
                {
                    siteRuleId = await RulesClient.AssignRuleToSiteAsync(ruleId, siteId, 1).ConfigureAwait(false);
                }
                catch (RuleAlreadyAssignedException)
                {
                    rules = await RulesClient.GetDispenseSiteRulesAsync(siteId).ConfigureAwait(false);
                    siteRuleId = rules.SingleOrDefault(x => x.RuleName == TemporaryUsersRuleName)?.SiteRuleId;
                }
            }

            return siteRuleId;
        }

        /// <summary>
        /// productGroup is passed through to the client; setup always supplies null.
        /// </summary>
        private async Task<string> GetOrCreateProductAsync(string siteId, string productGroup, StorageDevice storageDevice, StockLocation stockLocation)
        {
            int? customerId = storageDevice.CustomerId;
            string itemId = TrajectoryHelpers.GetProductId(storageDevice, stockLocation);
            string description = $"customer: {customerId}, device: {storageDevice.Device.Name}, storage device: {storageDevice.Name}, location: {stockLocation.DisplayName}";

            string productId;
            try
            {
                productId = await ProductsClient.CreateProductAsync(siteId, productGroup, itemId, description).ConfigureAwait(false);
            }
            catch (ProductAlreadyExistException)
            {
                StockEventSource.AdministrationLog.ApexItemAlreadyExists(customerId.GetValueOrDefault(), itemId);
                // When the product already exists, the item id is returned as the product id,
                // matching the id removal derives with the same helper.
                productId = itemId;
            }

            return productId;
        }
    }
}

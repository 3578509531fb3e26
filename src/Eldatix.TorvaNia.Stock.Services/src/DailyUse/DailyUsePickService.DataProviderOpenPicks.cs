/*
 * Builds the shop-floor list of open picks for a caller, enriched with item details. It loads open
 * picks for withholding items in the given warehouses. It keeps picks whose item has a durability
 * entry, plus newer picks whose item has none, and then drops picks for items the principal may
 * not access. It batch-loads serial instance ids, translations, barcodes, items, custom fields,
 * vendor settings and cost allocations for the surviving pick and item ids. These are indexed in
 * memory and joined into one PickWithToolLife per pick.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Stock.Contracts;
using Eldatix.TorvaNia.Stock.Contracts.Administration;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.Validation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Stock.Infrastructure;
using IGlobalVariables = Eldatix.TorvaNia.Settings.Contracts.IGlobalVariables;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public partial class DailyUsePickService : StockEntityService<Pick>, IPickService
    {
        /// <summary>
        /// The returned list is built only from picks that pass both the durability/age filter and
        /// the per-item access check, and whose item is found by id.
        /// </summary>
        public async Task<IEnumerable<PickWithToolLife>> GetOpenPicks(IPrincipal principal, string deviceId, string locale, IEnumerable<string> warehouseIds, CancellationToken cancellationToken)
        {
            _accessControlProvider.CheckAccess(principal, ModuleInfo.EntityName, "GetShopFloorInterface");
            ValidateNotNull(deviceId, nameof(deviceId));
            var picks = (await _dataProviderIssueTransactions.GetOpenPicksForWithholdingItems(principal, warehouseIds, cancellationToken)).ToList();

            var durableItems = await _dataProvider.GetIsDurable(cancellationToken, picks.Select(p => p.ItemId).Distinct().ToArray());
            // Picks created before this instant are dropped unless their item has a durability
            // entry; with a setting of 30, a pick created 40 days ago for an item absent from
            // durableItems is excluded.
            var consumablesTreshold = DateTimeOffset.UtcNow.AddDays(-_settings.ItemsOpenPicksTimeInDays);

            // durableItems maps item id to a flag: true entries go here, false entries to
            // nonDurablePicks, and ids with no entry are treated as consumables.
            var durablePicks = picks.Where(r => durableItems.TryGetValue(r.ItemId, out var isDurable) && isDurable).ToList();
            var nonDurablePicks = picks.Where(r => durableItems.ContainsKey(r.ItemId)).Except(durablePicks).ToList();
            var consumablePicks = picks.Where(r => !durableItems.ContainsKey(r.ItemId) && r.CreatedOn > consumablesTreshold).ToList();

            // The concatenation orders the result as durable, then non-durable, then recent
            // consumable picks; the age test only affects picks whose item has no durability
            // entry.
            var openPicks = durablePicks.Concat(nonDurablePicks).Concat(consumablePicks)
                .Where(r => durableItems.ContainsKey(r.ItemId) || r.CreatedOn > consumablesTreshold)
                .Where(pick => _accessControlProvider.CheckAccess(principal, "Item", "GetShopFloorInterface", pick.ItemId))
                .ToList();

            var pickIds = new HashSet<string>(openPicks.Select(p => p.PickId));
            var serialNumbers = openPicks.Where(p => !string.IsNullOrEmpty(p.SerialNumber)).Select(p => p.SerialNumber).ToArray();

            // The result is reduced to the kept picks and grouped by pick id, so a pick with no
            // serialized instances later gets an empty list.
            var serializedItemInstanceIds = (await _dataProviderIssueTransactions.GetSerializedItemInstanceIdsByIssueIds(pickIds.ToArray(), serialNumbers, cancellationToken))
                .Where(x => pickIds.Contains(x.PickId))
                .ToLookup(x => x.PickId, x => x.SerializedItemInstanceId);

            var itemIds = new HashSet<string>(openPicks.Select(p => p.ItemId));

            // Keyed by an anonymous (ItemId, Locale) pair, which compares by value, so the lookup
            // below with the same property names and order matches these keys.
            var translations = (await GetWarehouseTranslations(principal, cancellationToken))
                .Where(t => itemIds.Contains(t.ItemId))
                .ToLookup(t => new { t.ItemId, t.Locale }, t => t.Text);

            var itemBarCodes = (await _dataProviderItemBarCodes.GetItemBarCodes(cancellationToken, itemIds.ToArray()))
                .Where(x => itemIds.Contains(x.ItemId))
                .ToLookup(x => x.ItemId, x => x.BarCode);

            var items = (await _dataProviderItem.GetAllById(cancellationToken, itemIds.ToArray()))
                .Where(x => itemIds.Contains(x.Id))
                .ToList();

            var itemCustomFields = await _dataProvider.GetItemCustomFields(cancellationToken, itemIds.ToArray());

            var vendorIds = items.Select(x => x.VendorId).Where(vendorId => !string.IsNullOrEmpty(vendorId)).Distinct().ToArray();
            var vendorSettings = await _dataProviderVendorSettings.GetVendorSettings(cancellationToken, vendorIds);

            var pickCostAllocations = (await _dataProviderValuation.GetPickCostAllocations(principal, pickIds.ToArray(), cancellationToken))
                .ToLookup(x => x.PickId);

            string[] legacyCustomFields = new[] { "EtaoneSerialNumber", "ConsumedInstance", "LinkedInstance" };

            // join ... into followed by from works as an inner join: a pick whose item was not
            // returned by GetAllById yields no row.
            var result =
                from pick in openPicks
                join item in items on pick.ItemId equals item.Id into pickItems
                from item in pickItems
                let customFields = itemCustomFields[item.Id] ?? Array.Empty<CustomFieldValueView>()
                let vendorSetting = !string.IsNullOrEmpty(item.VendorId) && vendorSettings.ContainsKey(item.VendorId) ? vendorSettings[item.VendorId] : null
                let toolLife = item.HasServiceCalibration && item.IsAssembly && item.IsSerialized && item.ServiceCalibration.ToolLife.Value.HasValue ? item.ServiceCalibration.ToolLife : null
                let quantity = pick.Quantity - pick.ReturnedQuantity
                select new PickWithToolLife
                {
                    // SingleOrDefault gives the default value when a pick has no allocation and
                    // throws if it has more than one.
                    AllocationlId = pickCostAllocations[pick.PickId].Select(x => x.AllocationId).SingleOrDefault(),
                    StockItemCost = pickCostAllocations[pick.PickId].Select(x => x.StockItemCost).SingleOrDefault(),
                    ToolLifeCount = toolLife == null || toolLife.Value < 0 ? -1 : toolLife.Value.Value,
                    ContainerName = pick.ContainerName,
                    Quantity = quantity,
                    PickId = pick.PickId,
                    ItemId = pick.ItemId,
                    ItemName = translations[new { ItemId = pick.ItemId, Locale = locale }].FirstOrDefault() ?? item.Name,
                    Name = item.Name,
                    ItemInformation = customFields.AsJArray(legacyCustomFields),
                    Id = pick.PickId,
                    VendorId = item.VendorId,
                    SerialNumbers = serializedItemInstanceIds[pick.PickId].ToList(),
                    ItemBarcodesInformation = itemBarCodes[pick.ItemId]
                        .Select(code => new { barCodeName = "BarCode", barCodeValue = code })
                        .Where(barcode => !string.IsNullOrEmpty(barcode.barCodeValue))
                };

            // Materialising here runs the query once; the barcode sequences inside each result
            // stay deferred over the lookup.
            return result.ToList();
        }
    }
}

/*
 * Synchronizes a batch of items, with their optional service calibrations, into the database and
 * logs added, updated and skipped counts for both entity types. OnExecute fills vendor and
 * manufacturer names from settings tables, then stores every item twice: once with
 * alternative-item links cleared, then again only for items that carried such a link.
 * AddOrUpdateItems loads a version snapshot of existing rows and tries a single save for the whole
 * batch. If that save raises an SQL exception, it repeats the work one item per context.
 * ProcessItem decides add, update or skip by comparing each entity with the snapshot.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Application.Extensions;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Contexts;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.DailyUse;
using System;
using System.Collections.Generic;
using System.Data.Entity.Validation;
using System.Linq;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands
{
    internal class StoreItemsToDatabaseCommand : StoreEntitiesToDatabaseCommand<Item>
    {
        /// <summary>
        /// Passes UpdateStrategy.Changed to the base command; this class decides changes itself in
        /// ProcessItem.
        /// </summary>
        public StoreItemsToDatabaseCommand(Func<IDbContext> dbContext, Func<IEnumerable<Item>> entitiesProvider, ILoggingContext logContext, int customerId, string deviceId)
            : base(dbContext, entitiesProvider, logContext, customerId, deviceId, UpdateStrategy.Changed) { }

        protected override void OnExecute()
        {
            var sourceEnumerable = EntitiesProvider();
            // The provider may return null; both null and empty end the command before any
            // database work.
            var source = sourceEnumerable != null ? sourceEnumerable.ToList() : new List<Item>();
            source = source ?? new List<Item>();

            if (source.Count == 0)
            {
                return;
            }

            // Keeps each item's alternative link before the first pass wipes it, keyed by Id so
            // several source entries sharing an Id can be told apart later.
            var itemsIdWithAlternative = source
                .Where(i => i.AlternativeItemId != null)
                .Select(i => new { i.Id, i.AlternativeItemId, i.AlternativeItemInternalId, i.IsDeleted })
                .ToLookup(i => i.Id);

            // Selects every source item whose Id has at least one linked entry, including entries
            // with the same Id that had no link of their own.
            var itemsWithAlternative = source.Where(i => itemsIdWithAlternative.Contains(i.Id)).ToList();

            Token.ThrowIfCancellationRequested();

            using (var dbContext = _dbContext())
            {
                // Only non-deleted settings are kept, keyed by Id; ToDictionary throws if two rows
                // share an Id.
                var vendors = dbContext.Set<VendorSettings>().Where(x => !x.IsDeleted).ToDictionary(x => x.Id);
                var manufacturers = dbContext.Set<ManufacturerSettings>().Where(x => !x.IsDeleted).ToDictionary(x => x.Id);

                source.ForEach(i =>
                {
                    Token.ThrowIfCancellationRequested();

                    // The first store pass always writes items without alternative links; the
                    // links are restored from the lookup before the second pass.
                    i.AlternativeItem = null;
                    i.AlternativeItemId = null;
                    i.AlternativeItemInternalId = null;

                    // Vendor name and external id are copied only when the referenced vendor
                    // exists and is not deleted. Otherwise the values already on the item stay
                    // unchanged and still take part in the change comparison.
                    if (!string.IsNullOrEmpty(i.VendorItem?.VendorId) && vendors.ContainsKey(i.VendorItem.VendorId))
                    {
                        i.VendorItem.VendorExternalId = vendors[i.VendorItem.VendorId].VendorId;
                        i.VendorItem.VendorName = vendors[i.VendorItem.VendorId].Name;
                    }

                    if (!string.IsNullOrEmpty(i.ManufacturerItem?.ManufacturerId) && manufacturers.ContainsKey(i.ManufacturerItem.ManufacturerId))
                    {
                        i.ManufacturerItem.ManufacturerExternalId = manufacturers[i.ManufacturerItem.ManufacturerId].ManufacturerId;
                        i.ManufacturerItem.ManufacturerName = manufacturers[i.ManufacturerItem.ManufacturerId].Name;
                    }
                });
            }

            // The first pass covers all items, deleted ones included, and logs under "Item" and
            // "ServiceCalibration".
            AddOrUpdateItems(source, summary =>
            {
                _logContext.LogEntitySynchronizationResult(_customerId, _deviceId, "Item", summary.Added, summary.Updated, summary.Skipped);
                _logContext.LogEntitySynchronizationResult(_customerId, _deviceId, "ServiceCalibration", summary.AddedSC, summary.UpdatedSC, summary.SkippedSC);
            });

            itemsWithAlternative.ForEach(i =>
            {
                Token.ThrowIfCancellationRequested();

                // OrderBy on !IsDeleted puts entries whose IsDeleted is true first, because false
                // sorts before true. The first of them supplies the link. With only one entry,
                // that entry is used.
                var alternative = itemsIdWithAlternative[i.Id].OrderBy(x => !x.IsDeleted).FirstOrDefault();
                i.AlternativeItemId = alternative?.AlternativeItemId;
                i.AlternativeItemInternalId = alternative?.AlternativeItemInternalId;
            });

            // The second pass reuses the same comparison, so an item counts as updated here when
            // its restored AlternativeItemId differs from the stored one.
            AddOrUpdateItems(itemsWithAlternative, summary =>
            {
                _logContext.LogEntitySynchronizationResult(_customerId, _deviceId, "Updated alternative items for Item", summary.Added, summary.Updated, summary.Skipped);
                _logContext.LogEntitySynchronizationResult(_customerId, _deviceId, "Updated ServiceCalibration for Item with alternative items", summary.AddedSC, summary.UpdatedSC, summary.SkippedSC);
            });
        }

        /// <summary>
        /// Every failure other than cancellation is logged and swallowed, so summarAction runs only
        /// when both passes got through. A cancellation exception propagates to the caller.
        /// </summary>
        private void AddOrUpdateItems(List<Item> items, Action<(int Added, int Updated, int Skipped, int AddedSC, int UpdatedSC, int SkippedSC)> summarAction)
        {
            try
            {
                var addedItems = 0;
                var updatedItems = 0;
                var skippedItems = 0;
                var addedSC = 0;
                var updatedSC = 0;
                var skippedSC = 0;
                // Set when the single bulk save fails with an SQL exception, which switches to
                // per-item processing after the first context is disposed.
                var useChunk = false;

                Dictionary<int, Item> itemsCache = null;
                Dictionary<int, ServiceCalibration> serviceCalibrationCache = null;

                using (var dbContext = _dbContext())
                {
                    // Change detection, validation, proxies and lazy loading are turned off
                    // because entities are added or attached explicitly and only the projected
                    // snapshot fields are compared.
                    dbContext.Configuration.AutoDetectChangesEnabled = false;
                    dbContext.Configuration.ValidateOnSaveEnabled = false;
                    dbContext.Configuration.ProxyCreationEnabled = false;
                    dbContext.Configuration.LazyLoadingEnabled = false;

                    Token.ThrowIfCancellationRequested();
                    // The projection reads only the fields ProcessItem compares, so the snapshot
                    // entities are plain, untracked objects.
                    var cache = dbContext.Set<Item>()
                        .Select(x =>
                            new
                            {
                                x.InternalId,
                                x.Version,
                                x.LastModified,
                                x.ManufacturerItem,
                                x.VendorItem,
                                x.AlternativeItemId
                            });

                    // Small batches filter the snapshot to their own InternalIds; at or above
                    // ContainsQueryLimit the whole Item table is read. Service calibrations are
                    // always read in full.
                    if (items.Count < ContainsQueryLimit)
                    {
                        var ids = new HashSet<int>(items.Select(x => x.InternalId));
                        cache = cache.Where(x => ids.Contains(x.InternalId));
                    }

                    itemsCache = cache
                        .ToDictionary(x => x.InternalId, x => new Item
                        {
                            InternalId = x.InternalId,
                            Version = x.Version,
                            LastModified = x.LastModified,
                            ManufacturerItem = x.ManufacturerItem,
                            VendorItem = x.VendorItem,
                            AlternativeItemId = x.AlternativeItemId,
                        });

                    serviceCalibrationCache = dbContext.Set<ServiceCalibration>()
                        .Select(x =>
                            new
                            {
                                x.InternalId,
                                x.Version,
                                x.LastModified
                            })
                        .ToDictionary(x => x.InternalId, x => new ServiceCalibration
                        {
                            InternalId = x.InternalId,
                            Version = x.Version,
                            LastModified = x.LastModified
                        });

                    try
                    {
                        // Deleted items are processed before non-deleted ones in the same context;
                        // both share the counters and one SaveChanges per call.
                        AddOrUpdateItems(dbContext, itemsCache, serviceCalibrationCache, items.Where(x => x.IsDeleted), ref addedItems, ref updatedItems, ref skippedItems, ref addedSC, ref updatedSC, ref skippedSC);
                        AddOrUpdateItems(dbContext, itemsCache, serviceCalibrationCache, items.Where(x => !x.IsDeleted), ref addedItems, ref updatedItems, ref skippedItems, ref addedSC, ref updatedSC, ref skippedSC);
                    }
                    catch (Exception ex) when (ex.IsSqlException())
                    {
                        useChunk = true;
                    }
                }

                if (useChunk)
                {
                    // Counts from the failed bulk attempt are discarded because that work was
                    // never saved. The snapshots loaded before the failure are reused unchanged.
                    addedItems = addedSC = skippedItems = skippedSC = updatedItems = updatedSC = 0;

                    AddOrUpdateItemsOneByOne(itemsCache, serviceCalibrationCache, items.Where(x => x.IsDeleted), ref addedItems, ref updatedItems, ref skippedItems, ref addedSC, ref updatedSC, ref skippedSC);
                    AddOrUpdateItemsOneByOne(itemsCache, serviceCalibrationCache, items.Where(x => !x.IsDeleted), ref addedItems, ref updatedItems, ref skippedItems, ref addedSC, ref updatedSC, ref skippedSC);
                }

                summarAction?.Invoke((addedItems, updatedItems, skippedItems, addedSC, updatedSC, skippedSC));
            }
            catch (DbEntityValidationException ex)
            {
                _logContext.LogFailureEvent(ex.GetMessage());
            }
            catch (Exception ex) when (!ex.IsOperationCanceledException())
            {
                _logContext.LogFailureEvent(ex);
            }
        }

        /// <summary>
        /// Processes the items into the given context and saves them together, so one failing row
        /// makes the whole call throw.
        /// </summary>
        private void AddOrUpdateItems(IDbContext dbContext, Dictionary<int, Item> itemsCache, Dictionary<int, ServiceCalibration> serviceCalibrationCache, IEnumerable<Item> items, ref int addedItems, ref int updatedItems, ref int skippedItems, ref int addedSC, ref int updatedSC, ref int skippedSC)
        {
            foreach (var item in items)
            {
                Token.ThrowIfCancellationRequested();

                // The calibration is detached while the item is added or attached so it is not
                // drawn into the item's graph. The finally block puts it back even when
                // ProcessItem throws.
                var serviceCalibration = item.ServiceCalibration;
                item.ServiceCalibration = null;

                try
                {
                    ProcessItem(dbContext, item, serviceCalibration, itemsCache, serviceCalibrationCache, ref addedItems, ref updatedItems, ref skippedItems, ref addedSC, ref updatedSC, ref skippedSC);
                }
                finally
                {
                    item.ServiceCalibration = serviceCalibration;
                }
            }

            dbContext.SaveChanges();
        }

        private void AddOrUpdateItemsOneByOne(Dictionary<int, Item> itemsCache, Dictionary<int, ServiceCalibration> serviceCalibrationCache, IEnumerable<Item> items, ref int addedItems, ref int updatedItems, ref int skippedItems, ref int addedSC, ref int updatedSC, ref int skippedSC)
        {
            // Holds items whose save hit the UQ_Item_ExternalId constraint, together with their
            // original ExternalId and Version.
            var retryItems = new List<(string externalId, int? version, Item entity)>();

            foreach (var entity in items)
            {
                AddOrUpdateItem(entity, ref addedItems, ref updatedItems, ref skippedItems, ref addedSC, ref updatedSC, ref skippedSC);
            }

            // First retry: each conflicting item is saved under its suffixed ExternalId with its
            // calibration detached.
            foreach (var retryEntity in retryItems)
            {
                var serviceCalibration = retryEntity.entity.ServiceCalibration;
                retryEntity.entity.ServiceCalibration = null;
                AddOrUpdateItem(retryEntity.entity, ref addedItems, ref updatedItems, ref skippedItems, ref addedSC, ref updatedSC, ref skippedSC);
                retryEntity.entity.ServiceCalibration = serviceCalibration;
            }

            // Second retry: the original ExternalId and Version are restored and the item is saved
            // once more.
            foreach (var retryEntity in retryItems)
            {
                retryEntity.entity.ExternalId = retryEntity.externalId;
                retryEntity.entity.Version = retryEntity.version;
                AddOrUpdateItem(retryEntity.entity, ref addedItems, ref updatedItems, ref skippedItems, ref addedSC, ref updatedSC, ref skippedSC);
            }

            // Uses a fresh context per item, so a failing save affects only that item. Counters
            // are still raised by ProcessItem before SaveChanges, even if the save then fails.
            void AddOrUpdateItem(Item entity, ref int addedItems, ref int updatedItems, ref int skippedItems, ref int addedSC, ref int updatedSC, ref int skippedSC)
            {
                Token.ThrowIfCancellationRequested();

                using (var dbContext = _dbContext())
                {
                    dbContext.Configuration.AutoDetectChangesEnabled = false;
                    dbContext.Configuration.ValidateOnSaveEnabled = false;
                    dbContext.Configuration.ProxyCreationEnabled = false;
                    dbContext.Configuration.LazyLoadingEnabled = false;

                    var serviceCalibration = entity.ServiceCalibration;
                    entity.ServiceCalibration = null;

                    try
                    {
                        ProcessItem(dbContext, entity, serviceCalibration, itemsCache, serviceCalibrationCache, ref addedItems, ref updatedItems, ref skippedItems, ref addedSC, ref updatedSC, ref skippedSC);
                        dbContext.SaveChanges();
                    }
                    catch (Exception ex) when (ex.IsSqlException("UQ_Item_ExternalId"))
                    {
                        retryItems.Add((entity.ExternalId, entity.Version, entity));
                        // Makes the ExternalId unique by appending the retry count. For example,
                        // the second conflict turns "A7" into "A7.Id2".
                        entity.ExternalId += $".Id{retryItems.Count}";
                        // Takes the snapshot version when the item exists there, so the retry
                        // compares against the stored row.
                        entity.Version = itemsCache.TryGetValue(entity.InternalId, out var cachedEntry) ? cachedEntry.Version : entity.Version;
                    }
                    catch (Exception ex) when (ex.IsSqlException())
                    {
                        // Other SQL errors are logged per item and processing continues with the
                        // next item.
                        _logContext.LogFailureEvent(ex);
                    }
                    finally
                    {
                        entity.ServiceCalibration = serviceCalibration;
                    }
                }
            }
        }

        private void ProcessItem(IDbContext dbContext, Item entity, ServiceCalibration serviceCalibration, Dictionary<int, Item> itemsCache, Dictionary<int, ServiceCalibration> serviceCalibrationCache, ref int addedItems, ref int updatedItems, ref int skippedItems, ref int addedSC, ref int updatedSC, ref int skippedSC)
        {
            // A missing snapshot entry means the row is treated as new, even if it was filtered
            // out of the snapshot.
            var cachedItem = itemsCache.ContainsKey(entity.InternalId) ? itemsCache[entity.InternalId] : null;

            if (cachedItem is null)
            {
                // For a new item, the calibration is linked to the added entity so both can be
                // saved together.
                var item = dbContext.Set<Item>().Add(entity);
                if (serviceCalibration != null)
                {
                    serviceCalibration.Item = item;
                }

                addedItems++;
            }
            else
            {
                // Any difference in version, in LastModified as judged by CompareDownToSeconds, in
                // vendor or manufacturer external id or name, or in AlternativeItemId counts as a
                // change. Otherwise the item is skipped.
                if (entity.Version != cachedItem.Version || entity.LastModified.CompareDownToSeconds(cachedItem.LastModified) != 0
                    || entity.ManufacturerItem?.ManufacturerExternalId != cachedItem.ManufacturerItem?.ManufacturerExternalId
                    || entity.ManufacturerItem?.ManufacturerName != cachedItem.ManufacturerItem?.ManufacturerName
                    || entity.VendorItem?.VendorExternalId != cachedItem.VendorItem?.VendorExternalId
                    || entity.VendorItem?.VendorName != cachedItem.VendorItem?.VendorName
                    || entity.AlternativeItemId != cachedItem.AlternativeItemId)
                {
                    // Attaches the entity with the snapshot's version passed along.
                    dbContext.AttachEntryCurrentValuesSetValues(entity, cachedItem.Version);
                    updatedItems++;
                }
                else
                {
                    skippedItems++;
                }
            }

            if (serviceCalibration != null)
            {
                // Calibrations are matched by their own InternalId, separately from whether their
                // item was new.
                if (!serviceCalibrationCache.ContainsKey(serviceCalibration.InternalId))
                {
                    dbContext.Set<ServiceCalibration>().Add(serviceCalibration);
                    // The Item reference is cleared after adding, so only the calibration itself
                    // is added here.
                    serviceCalibration.Item = null;

                    addedSC++;
                }
                else if (serviceCalibration.Version != serviceCalibrationCache[serviceCalibration.InternalId].Version
                    || serviceCalibration.LastModified.CompareDownToSeconds(serviceCalibrationCache[serviceCalibration.InternalId].LastModified) != 0)
                {
                    dbContext.AttachEntryCurrentValuesSetValues(serviceCalibration, serviceCalibrationCache[serviceCalibration.InternalId].Version);
                    updatedSC++;
                }
                else
                {
                    skippedSC++;
                }
            }
        }
    }
}

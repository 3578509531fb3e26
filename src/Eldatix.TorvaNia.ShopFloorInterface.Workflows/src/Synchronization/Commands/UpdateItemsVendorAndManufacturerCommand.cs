/*
 * Copies current vendor and manufacturer names and IDs from the settings lists onto stored Item
 * records. OnExecute builds dictionaries of non-deleted settings keyed by Id and loads non-deleted
 * items whose vendor or manufacturer Id is among the keys. It compares each item's external Id and
 * name to the settings and marks changed items modified before a single SaveChanges call. The
 * number of changed items is logged; validation and other failures are logged and swallowed, while
 * cancellation propagates.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Validation;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Application.Extensions;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Contexts;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands
{
    internal class UpdateItemsVendorAndManufacturerCommand : StoreEntitiesToDatabaseCommand
    {
        /// <summary>
        /// Factory for a fresh context; the context it returns is disposed at the end of OnExecute.
        /// </summary>
        private readonly Func<IDbContext> _dbContext;

        private readonly Func<IEnumerable<VendorSettings>> _vendorsProvider;

        private readonly Func<IEnumerable<ManufacturerSettings>> _manufacturersProvider;

        private readonly ILoggingContext _logContext;

        private readonly int _customerId;

        private readonly string _deviceId;

        public UpdateItemsVendorAndManufacturerCommand(Func<IDbContext> dbContext,
                                                       Func<IEnumerable<VendorSettings>> vendorsProvider,
                                                       Func<IEnumerable<ManufacturerSettings>> manufacturersProvider,
                                                       ILoggingContext logContext,
                                                       int customerId,
                                                       string deviceId)
        {
            _dbContext = dbContext;
            _vendorsProvider = vendorsProvider;
            _manufacturersProvider = manufacturersProvider;
            _logContext = logContext;
            _customerId = customerId;
            _deviceId = deviceId;
        }

        protected override void OnExecute()
        {
            // A null provider result becomes an empty dictionary. Duplicate non-deleted Ids make
            // ToDictionary throw here, before the try block, so that exception is not logged by
            // this command.
            var vendorsDict = _vendorsProvider()?.Where(x => !x.IsDeleted).ToDictionary(x => x.Id) ?? new Dictionary<string, VendorSettings>();
            var manufacturersDict = _manufacturersProvider()?.Where(x => !x.IsDeleted).ToDictionary(x => x.Id) ?? new Dictionary<string, ManufacturerSettings>();

            // With nothing to match against, no database work is done and no result is logged.
            if (vendorsDict.Count == 0 && manufacturersDict.Count == 0)
            {
                return;
            }

            try
            {
                var changesCount = 0;

                using (var context = _dbContext())
                {
                    // With automatic change detection off, the context doesn't notice the property
                    // edits below by itself, which is why each changed item goes through
                    // EntryModified before SaveChanges.
                    context.Configuration.AutoDetectChangesEnabled = false;
                    context.Configuration.ValidateOnSaveEnabled = false;
                    context.Configuration.ProxyCreationEnabled = false;
                    context.Configuration.LazyLoadingEnabled = false;

                    Token.ThrowIfCancellationRequested();

                    // Keys.Contains becomes a set test on the Id in the SQL query; AsEnumerable
                    // leaves the query unexecuted until ToArray below.
                    var itemsByVendor = context.Set<Item>()
                                               .Where(x => !x.IsDeleted && vendorsDict.Keys.Contains(x.VendorItem.VendorId))
                                               .AsEnumerable();

                    var itemsByManufacturer = context.Set<Item>()
                                                     .Where(x => !x.IsDeleted && manufacturersDict.Keys.Contains(x.ManufacturerItem.ManufacturerId))
                                                     .AsEnumerable();

                    // An item matching both a vendor and a manufacturer appears twice. Its first
                    // pass updates both parts, so the second pass finds nothing to change and the
                    // item is counted once.
                    var itemsToCheck = itemsByVendor.Concat(itemsByManufacturer).ToArray();

                    foreach (var itemToCheck in itemsToCheck)
                    {
                       Token.ThrowIfCancellationRequested();

                       var isItemModified = false;

                        // Items whose VendorItem or VendorId is null skip the vendor part.
                        // Example: VendorName 'Old' against settings Name 'New' sets the name,
                        // marks the item modified and adds 1 to changesCount.
                        if (itemToCheck.VendorItem?.VendorId != null && vendorsDict.ContainsKey(itemToCheck.VendorItem.VendorId))
                        {
                            var vendor = vendorsDict[itemToCheck.VendorItem.VendorId];

                            if (!string.Equals(itemToCheck.VendorItem.VendorExternalId, vendor.VendorId))
                            {
                                itemToCheck.VendorItem.VendorExternalId = vendor.VendorId;
                                isItemModified = true;
                            }

                            if (!string.Equals(itemToCheck.VendorItem.VendorName, vendor.Name))
                            {
                                itemToCheck.VendorItem.VendorName = vendor.Name;
                                isItemModified = true;
                            }
                        }

                        // Same comparison for the manufacturer part; string.Equals is
                        // case-sensitive and treats two nulls as equal.
                        if (itemToCheck.ManufacturerItem?.ManufacturerId != null && manufacturersDict.ContainsKey(itemToCheck.ManufacturerItem.ManufacturerId))
                        {
                            var manufacturer = manufacturersDict[itemToCheck.ManufacturerItem.ManufacturerId];

                            if (!string.Equals(itemToCheck.ManufacturerItem.ManufacturerExternalId, manufacturer.ManufacturerId))
                            {
                                itemToCheck.ManufacturerItem.ManufacturerExternalId = manufacturer.ManufacturerId;
                                isItemModified = true;
                            }

                            if (!string.Equals(itemToCheck.ManufacturerItem.ManufacturerName, manufacturer.Name))
                            {
                                itemToCheck.ManufacturerItem.ManufacturerName = manufacturer.Name;
                                isItemModified = true;
                            }
                        }

                        if (isItemModified)
                        {
                            context.EntryModified(itemToCheck);
                            changesCount += 1;
                        }
                    }

                    // SaveChanges is skipped when nothing changed, so an untouched run costs only
                    // the two reads.
                    if (changesCount > 0)
                    {
                        context.SaveChanges();
                    }
                }

                // Logged after the context is disposed, with changesCount as the only non-zero
                // count; it is not reached if SaveChanges throws.
                _logContext.LogEntitySynchronizationResult(_customerId, _deviceId, "Vendor/Manufacturer names/IDs", 0, changesCount, 0);
            }
            catch (DbEntityValidationException ex)
            {
                // Validation failures are logged as the text from GetMessage, and the command ends
                // without rethrowing.
                _logContext.LogFailureEvent(ex.GetMessage());
            }
            catch (Exception exception) when (!exception.IsOperationCanceledException())
            {
                //// Don't log cancellations
                _logContext.LogFailureEvent(exception);
            }
        }
    }
}

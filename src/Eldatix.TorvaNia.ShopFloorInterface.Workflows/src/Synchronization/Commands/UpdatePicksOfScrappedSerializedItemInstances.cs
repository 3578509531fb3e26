/*
 * Returns the picks of serialized item instances that have been scrapped. For each scrapped
 * instance from the provider, OnExecute looks up the first pick of the same item and serial number
 * that has nothing returned yet. It fills in that pick's CreatedIn when absent and adds a
 * ReturnedQuantity covering the pick's whole quantity through the repository. Each instance is
 * handled in its own try, so a failure is logged and the next instance is tried.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Validation;
using System.Linq;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Contexts;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands
{
    internal class UpdatePicksOfScrappedSerializedItemInstances : StoreEntitiesToDatabaseCommand<SerializedItemInstance>
    {
        private readonly IPickRepository _pickRepository;

        private readonly IReturnedQuantityRepository _returnedQuantityRepository;

        public UpdatePicksOfScrappedSerializedItemInstances(Func<IDbContext> dbContext,
                                                            Func<IEnumerable<SerializedItemInstance>> entitiesProvider,
                                                            IPickRepository pickRepository,
                                                            IReturnedQuantityRepository returnedQuantityRepository,
                                                            ILoggingContext logContext,
                                                            int customerId,
                                                            string deviceId)
            : base(dbContext, entitiesProvider, logContext, customerId, deviceId, UpdateStrategy.Changed)
        {
            _pickRepository = pickRepository;
            _returnedQuantityRepository = returnedQuantityRepository;
        }

        protected override void OnExecute()
        {
            // A null provider result becomes an empty array; only instances with status Scrapped
            // are processed.
            var scrappedInstances = EntitiesProvider()?.Where(x => x.InstanceStatus == SerializedInstanceStatus.Scrapped).ToArray() ?? new SerializedItemInstance[]{};

            foreach (var scrappedInstance in scrappedInstances)
            {
                // Checked outside the try, so cancellation between instances is not caught below.
                Token.ThrowIfCancellationRequested();

                // Declared outside the try so the catch blocks can name the pick; it is still null
                // if the lookup itself failed.
                Pick pick = null;

                try
                {
                    // Once the added ReturnedQuantity is stored, this filter no longer matches the
                    // pick, so a later run won't add a second one. Only the first match is used
                    // even if several picks qualify.
                    pick = _pickRepository.Get()
                                          .Where(x => x.ItemId == scrappedInstance.ItemId
                                                   && x.SerialNumber == scrappedInstance.SerialNumber
                                                   && x.ReturnedQuantity == 0 && x.ReturnedQuantities.Any() == false)
                                          .FirstOrDefault();

                    //// Adding fake ReturnedQuantity to remove Pick from the list of existing PICKs in Active Warehouse
                    //// Such picks should be returned automatically due to automatic hard delete of picks on AP
                    if (pick != null)
                    {
                        if (!pick.CreatedIn.HasValue)
                        {
                            //// Setting missing property - Pick is created in the previous version
                            pick.CreatedIn = ApplicationConfiguration.GetNumericApplicationVersion();
                            // The pick update is stored before the ReturnedQuantity is added.
                            _pickRepository.Update(pick, pick.Id);
                        }

                        // Quantity is the pick's full quantity; for example, a pick of 1 gets a
                        // returned quantity of 1.
                        _returnedQuantityRepository.Add(new ReturnedQuantity
                        {
                            PickId = pick.Id,
                            Quantity = pick.Quantity,
                            DeviceId = pick.DeviceId
                        });

                        _logContext.LogScrappedSerializedItemInstanceRemovedFromPick(_customerId, _deviceId, scrappedInstance.ItemId, scrappedInstance.SerialNumber, pick.ToString());
                    }
                }
                catch (DbEntityValidationException validationException)
                {
                    _logContext.LogStoringSynchronizedEntityFailed(_customerId, _deviceId, pick?.ToString());
                    _logContext.LogFailureEvent(validationException.GetMessage());
                }
                catch (Exception exception)
                {
                    // This catch has no filter, so every other exception is logged and the loop
                    // continues with the next instance.
                    _logContext.LogStoringSynchronizedEntityFailed(_customerId, _deviceId, pick?.ToString());
                    _logContext.LogFailureEvent(exception);
                }
            }
        }
    }
}

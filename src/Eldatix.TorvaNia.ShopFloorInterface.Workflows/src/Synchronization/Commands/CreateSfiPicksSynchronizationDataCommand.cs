/*
 * Loads one device's cost allocations, returned quantities and picks for a time range and stores
 * each as a data-transfer storage on the shared upload context. Each query opens its own database
 * context, disposes it afterwards, and is attempted up to three times. Pick ids referenced by the
 * first two sets are collected, so the pick query can also take picks that those rows point to.
 * The retry helper waits a random delay that grows with the try number, logs each failure with the
 * customer and device, and stops at once on cancellation.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Application.Extensions;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Contexts;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Synchronization.Infrastructure;
using Eldatix.TorvaNia.Workflows.Commands;
using System.Data.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands
{
    internal class CreateSfiPicksSynchronizationDataCommand : RetrySuccessorHandlerCommand
    {
        private readonly UploadPicksContext _context;
        private readonly Func<IDbContext> _dbContextFactory;
        /// <summary>
        /// The customer id is used only in failure logs; the device id also filters every query.
        /// </summary>
        private readonly int _customerId;
        private readonly string _deviceId;
        private readonly Range<DateTimeOffset> _timeRange;

        public CreateSfiPicksSynchronizationDataCommand(UploadPicksContext context, Func<IDbContext> dbContextFactory, int customerId, string deviceId, Range<DateTimeOffset> timeRange)
        {
            _context = context;
            _dbContextFactory = dbContextFactory;
            _customerId = customerId;
            _deviceId = deviceId;
            _timeRange = timeRange;
        }

        protected override void OnExecute()
        {
            using (var dbContext = _dbContextFactory.Invoke())
            {
                // The arguments start at try 1 and allow 3 tries, so a query that fails three
                // times rethrows its last exception.
                ExecuteInRetryMode(() =>
                {
                    var pickCostAllocations = dbContext.Set<PickCostAllocation>().AsNoTracking().Where(x => x.Pick.DeviceId == _deviceId).FromTimeRange(_timeRange);
                    _context.PickCostAllocationStorage = pickCostAllocations.ToArray().CreateDataTransferStorage();
                }, 1, 3, Token);
            }

            using (var dbContext = _dbContextFactory.Invoke())
            {
                ExecuteInRetryMode(() =>
                {
                    var returnedQuantities = dbContext.Set<ReturnedQuantity>().AsNoTracking().Where(x => x.DeviceId == _deviceId).FromTimeRange(_timeRange);
                    _context.ReturnedQuantityStorage = returnedQuantities.ToArray().CreateDataTransferStorage();
                }, 1, 3, Token);
            }

            var pickIdList = new List<string>();
            pickIdList.AddRange(_context.PickCostAllocationStorage.Get().Select(x => x.PickId));
            pickIdList.AddRange(_context.ReturnedQuantityStorage.Get().Select(x => x.PickId));
            // The set removes ids that appear in both cost allocations and returned quantities.
            var pickIDs = new HashSet<string>(pickIdList);

            using (var dbContext = _dbContextFactory.Invoke())
            {
                ExecuteInRetryMode(() =>
                {
                    var picks = dbContext.Set<Pick>().AsNoTracking().Where(x => x.DeviceId == _deviceId);
                    // Below 1000 ids the id filter goes into the query; at 1000 or more, every
                    // pick of the device is loaded and filtered in memory below.
                    if (pickIDs.Count < 1000)
                    {
                        picks = picks.FromTimeRange(_timeRange, pickIDs);
                    }
                    var picksToUpsert = picks.ToArray();
                    if (pickIDs.Count >= 1000)
                    {
                        // Because && binds tighter than ||, a pick is kept if LastModified is
                        // null, or falls inclusively within From and To, or its id is in the set.
                        picksToUpsert = picksToUpsert.Where(x => x.LastModified == null || x.LastModified >= _timeRange.From && x.LastModified <= _timeRange.To || pickIDs.Contains(x.Id)).ToArray();
                    }
                    _context.PickStorage = picksToUpsert.CreateDataTransferStorage();
                }, 1, 3, Token);
            }
        }

        private void ExecuteInRetryMode(Action method, int tryNumber, int maximumNumberOfTries, CancellationToken token)
        {
            // Cancellation is checked before every attempt, including the retries made by
            // recursion.
            token.ThrowIfCancellationRequested();

            // The exception filter lets cancellation exceptions pass straight through, so only
            // other failures are retried.
            try
            {
                method();
            }
            catch (Exception exception) when (!exception.IsOperationCanceledException())
            {
                if (tryNumber == maximumNumberOfTries)
                {
                    throw;
                }

                // Random.Next excludes its upper bound, so try 1 waits 500–1499 ms and try 2 waits
                // 1000–2998 ms.
                var delayTimeSpan = TimeSpan.FromMilliseconds(new Random().Next(500, 1500) * tryNumber);
                StockEventSource.DailyUseInstanceLog.MethodExecutionFailed(_customerId, _deviceId, exception, tryNumber, maximumNumberOfTries, delayTimeSpan);

                // WaitOne returns early if the token is cancelled, and the next line then throws
                // instead of retrying.
                token.WaitHandle.WaitOne(delayTimeSpan);
                token.ThrowIfCancellationRequested();

                // Each retry is a recursive call with the try number raised by one.
                ExecuteInRetryMode(method, ++tryNumber, maximumNumberOfTries, token);
            }
        }
    }
}

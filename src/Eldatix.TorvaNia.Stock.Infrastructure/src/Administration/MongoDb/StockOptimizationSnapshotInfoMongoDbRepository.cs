/*
 * Keeps one stock optimization snapshot info per task in MongoDB, looked up by task id. AddInfo
 * stores the info first; AddSummary later fills in total, processed and failed item counts from
 * the task's results. IsResultAvailable reports true only once all three counts are set, so it
 * depends on AddSummary having run.
 */
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.MongoDB;
using Eldatix.TorvaNia.Stock.Contracts.Administration;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Views;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.Administration;
using System;
using System.Linq;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Administration.MongoDb
{
    sealed class StockOptimizationSnapshotInfoMongoDbRepository : CustomerMongoRepository<StockOptimizationSnapshotInfo>, IStockOptimizationSnapshotInfoRepository
    {
        public StockOptimizationSnapshotInfoMongoDbRepository(IMongoClient mongoDbClient)
            : base(mongoDbClient)
        { }

        public void AddInfo(string taskId, StockOptimizationSnapshotInfo info)
        {
            if (info == null)
            {
                return;
            }

            Add(info);
        }

        /// <summary>
        /// Does nothing when no info is stored for taskId. Example: 5 results with 4 succeeded give
        /// total 5, processed 4, failed 1.
        /// </summary>
        public void AddSummary(string taskId, StockOptimizationResult[] resultData)
        {
            var dbEntity = Get(taskId);
            if (dbEntity != null)
            {
                dbEntity.TotalNumberOfItems = resultData.Count();
                dbEntity.ProcessedNumberOfItems = resultData.Where(x => x.IsSucceeded).Count();
                dbEntity.FailedNumberOfItems = resultData.Where(x => !x.IsSucceeded).Count();
                Update(dbEntity, taskId);
            }
        }

        /// <summary>
        /// Also returns false when no info exists, because reading counts from a null entity throws
        /// and the catch logs it.
        /// </summary>
        public bool IsResultAvailable(string taskId)
        {
            try
            {
                var dbEntity = Get(taskId);

                if (!dbEntity.TotalNumberOfItems.HasValue || !dbEntity.ProcessedNumberOfItems.HasValue || !dbEntity.FailedNumberOfItems.HasValue)
                {
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                StockEventSource.AdministrationLog.Failure($"Error checking of stock optimization result availability: {ex}");
                return false;
            }
        }

        /// <summary>
        /// A lookup error is logged and gives null, the same result a caller sees for a missing
        /// info.
        /// </summary>
        public StockOptimizationSnapshotInfo GetInfo(string taskId)
        {
            try
            {
                return Get(taskId);
            }
            catch (Exception ex)
            {
                StockEventSource.AdministrationLog.Failure($"Error getting stock optimization info: {ex}");
                return null;
            }
        }
    }
}

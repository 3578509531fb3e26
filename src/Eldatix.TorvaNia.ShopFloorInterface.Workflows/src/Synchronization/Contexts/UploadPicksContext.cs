/*
 * Holds the pick, cost-allocation and returned-quantity storages, the synchronization context, the
 * upload result and a blob identifier for a pick upload; it has no logic, and each property stays
 * null until assigned.
 */
using Eldatix.TorvaNia.Domain.Model.Synchronization;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Synchronization.Infrastructure;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Contexts
{
    internal sealed class UploadPicksContext
    {
        public IDataTransferStorage<Pick> PickStorage { get; set; }

        public IDataTransferStorage<PickCostAllocation> PickCostAllocationStorage { get; set; }

        public IDataTransferStorage<ReturnedQuantity> ReturnedQuantityStorage { get; set; }

        public SfiPicksSynchronizationDataTransferContext SynchronizationContext { get; set; }

        public UploadPicksResult UploadResult { get; set; }

        /// <summary>
        /// Plain string, unchecked here; null until assigned.
        /// </summary>
        public string BlobId { get; set; }
    }
}

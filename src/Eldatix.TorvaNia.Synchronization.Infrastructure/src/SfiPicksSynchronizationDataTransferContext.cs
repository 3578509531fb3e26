/*
 * Defines the synchronization context for picks, their cost allocations and returned quantities,
 * registering a configuration for each storage that is not null. The nested builders carry one
 * batch of the three collections and report whether it is empty and its total size.
 */
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.ImportExport.Contracts;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Synchronization.Infrastructure.Stock;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure
{
    public sealed class SfiPicksSynchronizationDataTransferContext : DataTransferContextBase
    {
        public abstract class ContextBuilder
        {
            public IReadOnlyCollection<Pick> Picks { get; set; }

            public IReadOnlyCollection<PickCostAllocation> PickCostAllocations { get; set; }

            public IReadOnlyCollection<ReturnedQuantity> ReturnedQuantities { get; set; }

            /// <summary>
            /// True only when all three collections are null or empty.
            /// </summary>
            public virtual bool IsEmpty => !(Picks?.Any() ?? false) && !(PickCostAllocations?.Any() ?? false) && !(ReturnedQuantities?.Any() ?? false);

            /// <summary>
            /// Null counts as zero, so 4 picks, null allocations and 1 returned quantity give 5.
            /// </summary>
            public virtual int TotalCount => (Picks?.Count ?? 0) + (PickCostAllocations?.Count ?? 0) + (ReturnedQuantities?.Count ?? 0);
        }

        public class ReadOnlyContextBuilder : ContextBuilder { }

        public class WriteContextBuilder : ContextBuilder
        {
            /// <summary>
            /// Starts with empty lists, so a fresh builder is empty.
            /// </summary>
            public WriteContextBuilder()
            {
                Picks = new List<Pick>();
                PickCostAllocations = new List<PickCostAllocation>();
                ReturnedQuantities = new List<ReturnedQuantity>();
            }
        }

        public SfiPicksSynchronizationDataTransferContext(
            IDataTransferStorage<Pick> pickStorage,
            IDataTransferStorage<PickCostAllocation> pickCostAllocationStorage,
            IDataTransferStorage<ReturnedQuantity> returnedQuantityStorage) : base("Stock")
        {
            if (pickStorage != null)
                RegisterEntity(new PickEntityConfiguration(pickStorage));

            if (pickCostAllocationStorage != null)
                RegisterEntity(new PickCostAllocationEntityConfiguration(pickCostAllocationStorage));

            // Of the three configurations, only returned quantities are tagged with
            // AddedFromVersion, using the version constant from their own configuration class.
            if (returnedQuantityStorage != null)
                RegisterEntity(new ReturnedQuantityEntityConfiguration(returnedQuantityStorage)
                    .AddedFromVersion(ReturnedQuantityEntityConfiguration.FromVersion));
        }
    }
}

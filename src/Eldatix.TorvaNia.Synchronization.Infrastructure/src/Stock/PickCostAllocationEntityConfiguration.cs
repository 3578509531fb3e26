/*
 * Registers the PickCostAllocation entity for synchronization. The constructor hands the storage,
 * a new EmptyValidationService and the type's simple name to the base class, then lists the nine
 * properties that take part in the transfer.
 */
namespace Eldatix.TorvaNia.Synchronization.Infrastructure.Stock
{
    using Eldatix.TorvaNia.Domain.Services.Contracts;
    using Eldatix.TorvaNia.Domain.Services.Validation;
    using Eldatix.TorvaNia.Stock.DailyUse;

    public sealed class PickCostAllocationEntityConfiguration : SynchronizationEntityConfiguration<PickCostAllocation>
    {
        /// <summary>
        /// No validator is injected. typeof(...).Name yields the class name without its namespace,
        /// so renaming the class changes the name passed to the base.
        /// </summary>
        public PickCostAllocationEntityConfiguration(IDataTransferStorage<PickCostAllocation> service)
            : base(service, new EmptyValidationService<PickCostAllocation>(), typeof(PickCostAllocation).Name)
        {
            this.HasProperty(x => x.DefinitionId);
            this.HasProperty(x => x.DefinitionValue);
            this.HasProperty(x => x.IsPhysical);
            this.HasProperty(x => x.LevelId);
            this.HasProperty(x => x.LevelName);
            this.HasProperty(x => x.Order);
            this.HasProperty(x => x.PickId);
            this.HasProperty(x => x.Value);
            this.HasProperty(x => x.CostCarrier);
        }
    }
}

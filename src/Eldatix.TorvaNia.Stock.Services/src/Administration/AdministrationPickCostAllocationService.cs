/*
 * Administration service for pick cost allocations. The daily-use entity and the administration
 * entity are the same type, so conversion hands back the incoming object.
 */
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;

namespace Eldatix.TorvaNia.Stock.Services.Administration
{
    public sealed class AdministrationPickCostAllocationService :
        AdministrationStockEntityService<PickCostAllocation, PickCostAllocation>,
        IAdministrationPickCostAllocationService
    {
        public AdministrationPickCostAllocationService(IPickCostAllocationRepository repository, ObjectCopier copier) : base(repository, copier)
        {
        }

        public override PickCostAllocation CreateNewFromDailyUseEntity(PickCostAllocation dailyUseEntity, string[] properties)
        {
            // The properties argument is ignored and no copy is made.
            return dailyUseEntity;
        }

        public void AddFromDailyUseEntity(PickCostAllocation dailyUseEntity)
        {
            var pickCostAllocation = CreateNewFromDailyUseEntity(dailyUseEntity, null);
            // Deleted daily-use allocations are skipped, so only allocations that are not deleted
            // are added, as the same instance passed in.
            if (!dailyUseEntity.IsDeleted)
                Add(pickCostAllocation);
        }
    }
}

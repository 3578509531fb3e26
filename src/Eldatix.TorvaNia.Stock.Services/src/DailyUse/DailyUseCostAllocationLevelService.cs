/*
 * Serves cost allocation levels only when the settings view says cost allocation is in use.
 * Otherwise every query through Get comes back empty. All other behaviour is inherited unchanged
 * from CostAllocationLevelService. The constructor passes every dependency except the settings
 * repository through to the base. The setting is read again on each Get call rather than cached,
 * so a change to it takes effect on the next query.
 */
using System.Linq;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Infrastructure.UnitsOfWork;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Tasks.Contracts.EntityHandlers;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public class DailyUseCostAllocationLevelService : CostAllocationLevelService
    {
        /// <summary>
        /// Read only by Get; its Get is expected to yield exactly one settings row.
        /// </summary>
        private readonly ISettingsViewRepository _settings;

        public DailyUseCostAllocationLevelService(ICostAllocationLevelRepository repository, ICostAllocationSetRepository costAllocationSetRepository, ICostAllocationLevelTypeRepository costAllocationLevelTypeRepository, ICostAllocationDefinitionService costAllocationDefinitionService, ISettingsViewRepository settings, IUnitOfWorkConfigurator unitOfWorkConfigurator, ObjectCopier copier, IMaterializeCostAllocationsHandler materializeCostAllocationsHandler)
            : base(repository, costAllocationSetRepository, costAllocationLevelTypeRepository, costAllocationDefinitionService, unitOfWorkConfigurator, copier, materializeCostAllocationsHandler)
        {
            _settings = settings;
        }

        public override IQueryable<CostAllocationLevel> Get()
        {
            // Single throws when the settings view has zero rows or more than one, so Get fails
            // loudly instead of picking a row.
            var settings = _settings.Get().Single();
            if (!settings.UseCostAllocation)
            {
                // An in-memory empty queryable still lets callers chain further LINQ operators
                // without null checks.
                return Enumerable.Empty<CostAllocationLevel>().AsQueryable();
            }
            return base.Get();
        }
    }
}

/*
 * Shared base for the cost allocation import/export services. It holds the set and definition
 * repositories, the instance service and the hierarchy store. The constructor assigns these once
 * and derived services read them through the protected fields. GetIds supplies an empty id list
 * unless a derived class replaces it.
 */
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Administration;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
    public class ImportExportCostAllocationServiceBase
    {
        /// <summary>
        /// Protected and readonly, so derived services can read these dependencies but only this
        /// constructor assigns them.
        /// </summary>
        protected readonly ICostAllocationSetRepository _caSetRepository;
        protected readonly ICostAllocationDefinitionRepository _caDefinitionRepository;
        protected readonly IAdministrationCostAllocationInstanceService _caInstanceService;
        protected readonly ICostAllocationHierarchyStore _caHierarchyStore;

        public ImportExportCostAllocationServiceBase(IAdministrationCostAllocationInstanceService service, 
            ICostAllocationSetRepository costAllocationSetRepository, 
            ICostAllocationDefinitionRepository definitionRepository, 
            ICostAllocationHierarchyStore allocationHierarchyStore)
        {
            _caInstanceService = service;
            _caSetRepository = costAllocationSetRepository;
            _caDefinitionRepository = definitionRepository;
            _caHierarchyStore = allocationHierarchyStore;
        }

        /// <summary>
        /// Returns a fresh empty array by default, so callers get no ids rather than null when a
        /// derived service does not override this.
        /// </summary>
        public virtual string[] GetIds()
        {
            return new string[] { };
        }
    }
}

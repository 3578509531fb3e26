/*
 * Adds import-specific checks in front of the inherited pick-list cost-allocation relation
 * validation. Each add or update first runs Validate, which requires that a given set external id
 * exists and that all relations of one pick list name the same set. It checks this against a
 * per-pick-list record kept in the set id store. Only when Validate returns no critical result
 * does the inherited validation run. Validate writes to that record as it goes, so the order of
 * imported rows decides which set a pick list is tied to.
 */
using System.Linq;
using System.Collections.Concurrent;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Validation.ImportExport;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Services.Validation;

namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
    public class ImportExportPickListCARelationValidationService : PickListCARelationValidationService, IImportExportPickListCARelationValidationService
    {
        private readonly ICostAllocationSetIdStore _caSetIdStore;
        private ICostAllocationSetRepository _caSetRepository;

        public ImportExportPickListCARelationValidationService(IPickListCARelationRepository pickListCARelationRepository, IPickListRepository pickListRepository,
            ICostAllocationLevelRepository caLevelRepository, ICostAllocationDefinitionRepository caDefinitionRepository,
            ICostAllocationSetRepository caSetRepository, ICostAllocationSetIdStore caSetIdStore, 
            StockEventSource log) : base(pickListCARelationRepository, pickListRepository, caLevelRepository, caDefinitionRepository, log)
        {
            _caSetIdStore = caSetIdStore;
            _caSetRepository = caSetRepository;
        }

        public EntityValidationResult ValidateBeforeAdd(ImportExportPickListCARelation entity)
        {
            // A critical result stops here; any other result of Validate is dropped and the base
            // validation's result is returned instead.
            var result = Validate(entity, Operation.Add);

            if (result.IsCritical)
            {
                return result;
            }

            return base.OnValidateBeforeAdd(entity);
        }

        public EntityValidationResult ValidateBeforeUpdate(string id, ImportExportPickListCARelation entity)
        {
            var result = Validate(entity, Operation.Update);

            if (result.IsCritical)
            {
                return result;
            }

            return base.OnValidateBeforeUpdate(id, entity);
        }

        private EntityValidationResult Validate(ImportExportPickListCARelation entity, Operation operation)
        {
            if (!string.IsNullOrEmpty(entity.CostAllocationSetExternalId))
            {
                // Existence is checked by querying all cost-allocation sets for one whose
                // ExternalId matches.
                if (!((IReadOnlyRepository<CostAllocationSet>)_caSetRepository).Get().Any(x => x.ExternalId == entity.CostAllocationSetExternalId))
                {
                    StockLog.CASetNotExist(operation.ToString(), entity.CostAllocationSetExternalId);
                    return Critical("CASetNotExist");
                }
            }

            // Once a set is recorded for the pick list, a row naming a different set fails. A row
            // with an empty set id also fails, since empty does not equal the recorded id.
            var caSetOnPickList = _caSetIdStore.GetSetForPickList(entity.PickListId);
            if (!string.IsNullOrEmpty(caSetOnPickList) && caSetOnPickList != entity.CostAllocationSetExternalId)
            {
                StockLog.CASetNotUniqueInPickList(operation.ToString(), entity.CostAllocationSetExternalId, entity.PickListId);
                return Critical("CASetNotUniqueWithinEntity");
            }

            // The set is recorded before the inherited validation runs, so it stays recorded even
            // if that validation later rejects the row. An empty set id records nothing and leaves
            // the pick list open to the next row's set.
            if (!string.IsNullOrEmpty(entity.CostAllocationSetExternalId))
            {
                _caSetIdStore.AddSetForPickList(entity.PickListId, entity.CostAllocationSetExternalId);
            }

            return Ok();
        }
    }
}

/*
 * Validates pick lists before they are added, copied or updated. Each path first runs Validate for
 * the external id, name and device checks. The normal add and update paths then run
 * ValidateCARelations to match the pick list's cost allocation relations against the levels of its
 * set, and finally hand over to the base class. ValidateBeforeCopy and ValidateBeforeClientUpdate
 * pass suppressValidation as true, so a missing device is only logged. Every step returns at the
 * first critical result, so later checks never see an entity that has already failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Contracts.Validation;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Domain.Model.EventSource;

namespace Eldatix.TorvaNia.Stock.Services.Validation
{
    public class PickListValidationService : StockEntityValidationService<PickList>, IPickListValidationService
    {
        private readonly ICostAllocationLevelRepository _costAllocationLevelRepository;
        private readonly IDeviceRepository _deviceRepository;
        private readonly ICostAllocationDefinitionRepository _caDefinitionRepository;

        public PickListValidationService(IPickListRepository repository, ICostAllocationLevelRepository costAllocationLevelRepository, IDeviceRepository deviceRepository, ICostAllocationDefinitionRepository caDefinitionRepository, StockEventSource log)
            :base(repository, log)
        {
            _costAllocationLevelRepository = costAllocationLevelRepository;
            _deviceRepository = deviceRepository;
            _caDefinitionRepository = caDefinitionRepository;
        }

        /// <summary>
        /// Checks the entity for null itself and runs the suppressed field checks. It then goes
        /// straight to the base add checks, so cost allocation relations are not validated on this
        /// path.
        /// </summary>
        public EntityValidationResult ValidateBeforeCopy(PickList entity)
        {
            if (entity == null)
            {
                Log.CannotProcessNullEntity(Operation.Add);
                return Critical("NullEntity");
            }

            var res = Validate(entity, Operation.Add, true);

            if (res.IsCritical)
            {
                return res;
            }

            return base.OnValidateBeforeAdd(entity);
        }


        protected override EntityValidationResult OnValidateBeforeAdd(PickList entity)
        {
            var res = Validate(entity, Operation.Add, false);

            if (res.IsCritical)
            {
                return res;
            }

            res = ValidateCARelations(entity, Operation.Add, entity.Name, false);

            if (res.IsCritical)
            {
                return res;
            }

            return base.OnValidateBeforeAdd(entity);
        }

        /// <summary>
        /// Rejects a body whose Id differs from the given id before any query runs. An id with no
        /// stored pick list ends here as NotFound, ahead of the field checks.
        /// </summary>
        public EntityValidationResult ValidateBeforeClientUpdate(string id, PickList entity)
        {
            if (id != entity.Id)
            {
                Log.CannotModifyEntityIdDuringUpdate(entity);
                return Critical("IdCannotBeModifiedDuringUpdate");
            }

            if (!Repository.Get().Where(x => x.Id == id).Any())
            {
                Log.CannotModifyNonExistentEntity(entity, Operation.Update);
                return Critical("NotFound");
            }

            var res = Validate(entity, Operation.Update, true);

            if (res.IsCritical)
            {
                return res;
            }

            res = ValidateCARelations(entity, Operation.Update, entity.Name, true);

            if (res.IsCritical)
            {
                return res;
            }

            return base.OnValidateBeforeUpdate(id, entity);
        }

        protected override EntityValidationResult OnValidateBeforeUpdate(string id, PickList entity)
        {
            var res = Validate(entity, Operation.Update, false);

            if (res.IsCritical)
            {
                return res;
            }

            res = ValidateCARelations(entity, Operation.Update, entity.Name, false);

            if (res.IsCritical)
            {
                return res;
            }

            return base.OnValidateBeforeUpdate(id, entity);
        }

        /// <summary>
        /// Returns Ok without querying when validation is suppressed or the pick list has no
        /// relations. Otherwise the relations must pair one to one, by Order, with the levels of
        /// the pick list's set, and only then are their definitions checked.
        /// </summary>
        private EntityValidationResult ValidateCARelations(PickList pickList, Operation operation, string pickListName, bool suppressValidation)
        {
            var relInfoList = pickList.CARelations;
            if(suppressValidation || relInfoList == null || relInfoList.Count() == 0)
            {
                return Ok();
            }

            // Levels are sorted by Order, so position i holds the level that the i-th relation,
            // also sorted by Order, must reference.
            var caLelvels = _costAllocationLevelRepository.Get().Where(x => x.SetId == pickList.CostAllocationSetId).OrderBy(x => x.Order).ToArray();

            if (relInfoList.Count() != caLelvels.Count())
            {
                StockLog.PickListCACountMismatch(operation.ToString(), pickListName);
                return Critical("PickListCACountMismatch");
            }

            // Example: levels A (Order 1) and B (Order 2), with relations of Order 7 pointing to B
            // and Order 9 pointing to A. The Order 7 relation is compared with A and fails, and
            // index has already become 1 when it is logged, so the logged position is 1-based.
            int index = 0;
            foreach (var rel in relInfoList.OrderBy(x => x.Order))
            {
                var level = caLelvels.Skip(index++).FirstOrDefault();
                if (level == null || rel.CALevelId != level.Id)
                {
                    StockLog.PickListIncorrectCALevel(operation.ToString(), index, pickListName);
                    return Critical("PickListIncorrectCALevel");                    
                }
            }

            // Only definitions referenced by the relations are loaded, and the set drops repeats
            // when several levels use one definition.
            var definitionIds = new HashSet<string>(relInfoList.Select(x => x.CADefinitionId).Distinct());

            var definitions = _caDefinitionRepository.Get()
                .Filter(
                    definitionIds,
                    x => definitionIds.Contains(x.Id),
                    x => x,
                    x => definitionIds.Contains(x.Id)
                )
                .ToArray();

            // Only a critical result from the detailed relation rules is passed on; any other
            // result is replaced by Ok.
            var valRes = PickListCARelationValidationService.ValidateRelations(relInfoList.ToArray(), caLelvels, definitions, operation, pickListName, StockLog);
            if(valRes.IsCritical)
            {
                return valRes;
            }

            return Ok();
        }

        /// <summary>
        /// The external id must be set and must not be used by any other pick list; excluding the
        /// entity's own Id lets an update keep its external id. A name is required only on Add. A
        /// device id that is set but not found is always logged, and is critical only when
        /// suppressValidation is false.
        /// </summary>
        private EntityValidationResult Validate(PickList entity, Operation operation, bool suppressValidation)
        {
            if (string.IsNullOrEmpty(entity.ExternalId))
            {
                StockLog.ExternalIdNotDefinedForPickList(operation.ToString(), entity.ToString());
                return Critical("ExternalPickListIdMustBeDefined");
            }

            if (Repository.Get().Any(x => x.ExternalId == entity.ExternalId && x.Id != entity.Id))
            {
                StockLog.ExternalIdNotUniqueForPickList(operation.ToString(), entity.ToString());
                return Critical("ExternalPickListIdMustBeUnique");
            }

            if (operation == Operation.Add && string.IsNullOrWhiteSpace(entity.Name))
            {
                StockLog.PickListNameIsMandatory(operation.ToString(), entity.Id);
                return Critical("PickListNameIsMandatory");
            }

            if (!string.IsNullOrEmpty(entity.DeviceId) && (_deviceRepository.Get(entity.DeviceId) == null))
            {
                StockLog.PickListSpecifiedDeviceNotExist(operation.ToString(), entity.DeviceId);

                if (!suppressValidation)
                {
                    return Critical("SpecifiedDeviceDoesNotExist");
                }
            }

            return Ok();
        }
    }
}

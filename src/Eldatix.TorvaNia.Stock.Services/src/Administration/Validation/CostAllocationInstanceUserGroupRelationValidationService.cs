/*
 * Validates adding, updating and removing links between a cost allocation instance and a user
 * group before the base relation validation service runs its own checks. Add and update first pass
 * through the private Validate method, and they reach the base implementation only when Validate
 * returns a non-critical result. Single removal collects the matching stored relations and checks
 * each by id through the base delete check, stopping at the first critical result. Bulk removal
 * selects the relations for a set of user group ids and hands them all to the base bulk delete
 * check.
 */
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using System.Collections.Generic;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.Administration;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Validation;
using Eldatix.TorvaNia.Stock.Services.Validation;

namespace Eldatix.TorvaNia.Stock.Services.Administration.Validation
{
    public class CostAllocationInstanceUserGroupRelationValidationService : CostAllocationInstanceRelationValidationService<CostAllocationInstanceUserGroupRelation>, ICostAllocationInstanceUserGroupRelationValidationService
    {
        /// <summary>
        /// Used only by Validate to load the instance that a relation points at.
        /// </summary>
        private readonly ICostAllocationInstanceRepository _costAllocationInstanceRepository;

        public CostAllocationInstanceUserGroupRelationValidationService(ICostAllocationDefinitionUserGroupRelationRepository repository, ICostAllocationInstanceRepository instanceRepository, ICostAllocationInstanceRepository costAllocationInstanceRepository, StockEventSource log) : base(repository, instanceRepository, log)
        {
            _costAllocationInstanceRepository = costAllocationInstanceRepository;
        }

        public override EntityValidationResult ValidateBeforeRemove(CostAllocationInstanceUserGroupRelation entity)
        {
            // A null CostAllocationInstanceId matches every instance: for user group "G" with no
            // instance id, both stored relations (A,G) and (B,G) are checked. ToArray reads the
            // ids before any delete check runs.
            foreach (var id in Repository.Get().Where(x => (entity.CostAllocationInstanceId == null || x.CostAllocationInstanceId == entity.CostAllocationInstanceId) && x.UserGroupId == entity.UserGroupId).Select(x => x.Id).ToArray())
            {
                var result = base.ValidateBeforeDelete(id);

                // Returns the first critical result. Non-critical results are dropped, and Ok is
                // returned when nothing matches or nothing is critical.
                if (result.IsCritical)
                {
                    return result;
                }
            }

            return Ok();
        }

        public IDictionary<CostAllocationInstanceUserGroupRelation, EntityValidationResult> ValidateBeforeRemoveMany(IReadOnlyCollection<string> userGroupIds)
        {
            // The set removes duplicate ids and gives fast Contains lookups in both predicates.
            var ids = new HashSet<string>(userGroupIds);

            var relations = Repository.Get().Filter(ids, x => ids.Contains(x.UserGroupId),
                x => x, x => ids.Contains(x.UserGroupId)).ToArray();

            // The returned dictionary holds one result for each matched relation.
            return base.ValidateBeforeDeleteMany(relations);
        }

        protected override EntityValidationResult OnValidateBeforeAdd(CostAllocationInstanceUserGroupRelation entity)
        {
            // Runs before the base check, so a critical result here means the base add validation
            // never runs.
            var validationResult = Validate(entity, Operation.Add);

            if (!validationResult.IsCritical)
            {
                return base.OnValidateBeforeAdd(entity);
            }

            return validationResult;
        }

        protected override EntityValidationResult OnValidateBeforeUpdate(string id, CostAllocationInstanceUserGroupRelation entity)
        {
            // Same order as for add: the local checks run first, and the base update validation
            // runs only if they pass.
            var validationResult = Validate(entity, Operation.Update);

            if (!validationResult.IsCritical)
            {
                return base.OnValidateBeforeUpdate(id, entity);
            }

            return validationResult;
        }

        /// <summary>
        /// Checks run in a fixed order, and the first one that fails logs the problem and returns a
        /// critical result with its key.
        /// </summary>
        private EntityValidationResult Validate(CostAllocationInstanceUserGroupRelation entity, Operation operation)
        {
            // The null-conditional also catches a null entity, so the lines after this can use
            // entity directly.
            if (string.IsNullOrEmpty(entity?.UserGroupId))
            {
                StockLog.CostAllocationRelationIdMissing(Thread.CurrentPrincipal.GetCustomerId(), operation.ToString(), "user group", entity?.Id);
                return EntityValidationServiceBase.Critical("CostAllocationRelationIdMissing");
            }

            // A null result means no instance exists for the referenced id.
            var definition = _costAllocationInstanceRepository.Get(entity.CostAllocationInstanceId);

            if (definition == null)
            {
                StockLog.CannotFindCaDefinitionForRelation(operation.ToString(), entity.CostAllocationInstanceId, entity.UserGroupId);
                return EntityValidationServiceBase.Critical("NonExistentCaInstanceInAssignation");
            }

            if (string.IsNullOrEmpty(entity.UserGroupId))
            {
                StockLog.CannotCreateRelationFromCaDefinitionToUserGroup(operation.ToString(), entity.ToString(), entity.UserGroupId);
                return EntityValidationServiceBase.Critical("MissingUserGroupId");
            }

            // Rejects an existing pair with the same user group and instance: with (A,G) stored,
            // adding (A,G) fails but adding (B,G) passes.
            var relation = Repository.Get().FirstOrDefault(re => re.UserGroupId == entity.UserGroupId && re.CostAllocationInstanceId == entity.CostAllocationInstanceId);

            if (relation != null)
            {
                StockLog.EntityAlreadyInTheRelation(operation.ToString(), entity.UserGroupId, definition.ToString());
                return EntityValidationServiceBase.Critical("EntityAlreadyAssignedToTheList");
            }

            return EntityValidationServiceBase.Ok();
        }
    }
}

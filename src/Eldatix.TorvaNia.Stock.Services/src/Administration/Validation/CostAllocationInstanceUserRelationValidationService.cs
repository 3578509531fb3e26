/*
 * Validates adding, updating and removing links between a cost allocation instance and a single
 * user, before the base relation validation service applies its own rules. Add and update call the
 * private Validate method first and fall through to the base implementation only on a non-critical
 * result. Single removal finds every stored relation for the user and runs the base delete check
 * on each id until one is critical. Bulk removal gathers all relations for a set of user ids and
 * passes them to the base bulk delete check.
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
    public class CostAllocationInstanceUserRelationValidationService : CostAllocationInstanceRelationValidationService<CostAllocationInstanceUserRelation>, ICostAllocationInstanceUserRelationValidationService
    {
        /// <summary>
        /// Read only inside Validate, to confirm that the relation's instance exists.
        /// </summary>
        private readonly ICostAllocationInstanceRepository _costAllocationInstanceRepository;

        public CostAllocationInstanceUserRelationValidationService(ICostAllocationDefinitionUserRelationRepository repository, ICostAllocationInstanceRepository instanceRepository, ICostAllocationInstanceRepository costAllocationInstanceRepository, StockEventSource log) : base(repository, instanceRepository, log)
        {
            _costAllocationInstanceRepository = costAllocationInstanceRepository;
        }

        public override EntityValidationResult ValidateBeforeRemove(CostAllocationInstanceUserRelation entity)
        {
            // When the entity has no instance id, the user's relations on all instances are
            // checked. For user "U" they are (A,U) and (B,U). Otherwise only the one on the given
            // instance is checked. The ids are collected into an array first.
            foreach (var id in Repository.Get().Where(x => (entity.CostAllocationInstanceId == null || x.CostAllocationInstanceId == entity.CostAllocationInstanceId) && x.UserId == entity.UserId).Select(x => x.Id).ToArray())
            {
                var result = base.ValidateBeforeDelete(id);

                // The first critical result ends the loop. If none is critical, or no relation
                // matches, Ok is returned.
                if (result.IsCritical)
                {
                    return result;
                }
            }

            return Ok();
        }

        public IDictionary<CostAllocationInstanceUserRelation, EntityValidationResult> ValidateBeforeRemoveMany(IReadOnlyCollection<string> userIds)
        {
            // Duplicate user ids collapse into one entry, and membership tests in the predicates
            // stay cheap.
            var ids = new HashSet<string>(userIds);

            var relations = Repository.Get().Filter(ids, x => ids.Contains(x.UserId),
                x => x, x => ids.Contains(x.UserId)).ToArray();

            // Each selected relation gets its own entry in the returned result map.
            return base.ValidateBeforeDeleteMany(relations);
        }

        protected override EntityValidationResult OnValidateBeforeAdd(CostAllocationInstanceUserRelation entity)
        {
            // The local checks decide first. Only a non-critical outcome lets the base add
            // validation run.
            var validationResult = Validate(entity, Operation.Add);

            if (!validationResult.IsCritical)
            {
                return base.OnValidateBeforeAdd(entity);
            }

            return validationResult;
        }

        protected override EntityValidationResult OnValidateBeforeUpdate(string id, CostAllocationInstanceUserRelation entity)
        {
            // Update follows the same order: local checks first, then the base update validation.
            var validationResult = Validate(entity, Operation.Update);

            if (!validationResult.IsCritical)
            {
                return base.OnValidateBeforeUpdate(id, entity);
            }

            return validationResult;
        }

        /// <summary>
        /// Checks run in order, and each failure is logged and returned as a critical result with
        /// its own key.
        /// </summary>
        private EntityValidationResult Validate(CostAllocationInstanceUserRelation entity, Operation operation)
        {
            // Covers a null entity too, which lets the later lines use entity without null checks.
            if (string.IsNullOrEmpty(entity?.UserId))
            {
                StockLog.CostAllocationRelationIdMissing(Thread.CurrentPrincipal.GetCustomerId(), operation.ToString(), "user", entity?.Id);
                return EntityValidationServiceBase.Critical("CostAllocationRelationIdMissing");
            }

            // The instance is looked up by the relation's instance id, and a null return marks it
            // as missing.
            var definition = _costAllocationInstanceRepository.Get(entity.CostAllocationInstanceId);

            if (definition == null)
            {
                StockLog.CannotFindCaDefinitionForRelation(operation.ToString(), entity.CostAllocationInstanceId, entity.UserId);
                return EntityValidationServiceBase.Critical("NonExistentCaInstanceInAssignation");
            }

            if (string.IsNullOrEmpty(entity.UserId))
            {
                StockLog.CannotCreateRelationFromCaDefinitionToUser(operation.ToString(), entity.ToString(), entity.UserId);
                return EntityValidationServiceBase.Critical("MissingUserGroupId");
            }

            // Any stored relation with the same user and instance counts as a duplicate. With
            // (A,U) present, (A,U) is rejected while (B,U) is allowed.
            var relation = Repository.Get().FirstOrDefault(re => re.UserId == entity.UserId && re.CostAllocationInstanceId == entity.CostAllocationInstanceId);

            if (relation != null)
            {
                StockLog.EntityAlreadyInTheRelation(operation.ToString(), entity.UserId, definition.ToString());
                return EntityValidationServiceBase.Critical("EntityAlreadyAssignedToTheList");
            }

            return EntityValidationServiceBase.Ok();
        }
    }
}

/*
 * Shared validation for relations that tie an entity to a cost-allocation instance. Adding
 * requires an instance id, removal is left to each subclass, and ValidateBeforeSaveMany checks a
 * bulk save request before any relation is written.
 */
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.Validation;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Services.Validation
{
    public abstract class CostAllocationInstanceRelationValidationService<T> : StockEntityValidationService<T>, ICostAllocationInstanceRelationValidationService<T>
        where T : CostAllocationInstanceRelation
    {
        private ICostAllocationInstanceRepository _instanceRepository;

        public abstract EntityValidationResult ValidateBeforeRemove(T entity);

        public CostAllocationInstanceRelationValidationService(IEntityRepository<T> repository, ICostAllocationInstanceRepository instanceRepository, StockEventSource log) : base(repository,
            log)
        {
            _instanceRepository = instanceRepository;
        }

        /// <summary>
        /// Subclasses call this after their own checks; it rejects a null entity or one without an
        /// instance id before the generic entity checks run.
        /// </summary>
        protected override EntityValidationResult OnValidateBeforeAdd(T entity)
        {
            if (string.IsNullOrEmpty(entity?.CostAllocationInstanceId))
            {
                StockLog.CostAllocationInstanceIdMissing(Thread.CurrentPrincipal.GetCustomerId(),
                    Operation.Update.ToString(),
                    entity?.ToString());
                return Critical("CostAllocationInstanceIdMissing");
            }

            return base.OnValidateBeforeAdd(entity);
        }
        /// <summary>
        /// Checks in order: instance id given, instance stored, id array given with no null
        /// element; the first failure is returned as Critical. An empty array passes, since Any is
        /// false for it.
        /// </summary>
        public EntityValidationResult ValidateBeforeSaveMany(string instanceId, string[] entityIds)
        {
            if (instanceId == null)
            {
                Log.CannotProcessNullEntity(Operation.Update);
                return Critical("NullEntity");
            }
            if ((_instanceRepository.Get(instanceId) == null))
            {
                Log.CannotModifyNonExistentEntity(instanceId, Operation.Update);
                return Critical("NotFound");
            }

            if (entityIds == null || entityIds.Any(x => x == null))
            {
                Log.CannotProcessNullEntity(Operation.Update);
                return Critical("NullEntity");
            }

            return Ok();
        }
    }
}

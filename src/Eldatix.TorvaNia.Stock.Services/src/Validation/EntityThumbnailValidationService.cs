/*
 * Validates entity thumbnails before add, update and delete, running thumbnail-specific key and
 * content checks first and deferring to the inherited stock-entity validation only when those
 * checks find nothing critical. Single-entity paths return early on a critical local result, while
 * many-entity paths build a per-entity result dictionary and hand the inherited validation to
 * AggregateCritical as a callback. A thumbnail is addressed by its EntityId and EntityType pair,
 * and the delete-by-key path resolves that pair to a stored Id through the repository before
 * calling the base check.
 */
namespace Eldatix.TorvaNia.Stock.Services.Validation
{
    using System.Collections.Generic;
    using System.Linq;
    using Domain.Model.EventSource;
    using Domain.Model.Validation;
    using Domain.Services.Extensions;
    using Domain.Services.Validation;
    using Eldatix.TorvaNia.Stock.Contracts.Validation;
    using Crosscutting;
    using Infrastructure.Contracts.Repositories;

    public class EntityThumbnailValidationService : StockEntityValidationService<EntityThumbnail>, IEntityThumbnailValidationService
    {
        public EntityThumbnailValidationService(IEntityThumbnailRepository repository, StockEventSource log) : base(repository, log)
        {
        }
        
        protected override EntityValidationResult OnValidateBeforeAddOrUpdate(EntityThumbnail entity, Operation operation)
        {
            // Wrapping the entity in a one-element array reuses the bulk path; ValidateMany then
            // returns exactly one entry, so Single cannot fail here.
            var result = ValidateMany(new[] { entity}, operation).Single().Value;
            if (result.IsCritical)
            {
                return result;
            }

            return base.OnValidateBeforeAddOrUpdate(entity, operation);
        }

        protected override IDictionary<EntityThumbnail, EntityValidationResult> OnValidateBeforeAddOrUpdateMany(IReadOnlyCollection<EntityThumbnail> entities, Operation operation) =>
            ValidateMany(entities, operation).AggregateCritical(x => base.OnValidateBeforeAddOrUpdateMany(x, operation));

        private IDictionary<EntityThumbnail, EntityValidationResult> ValidateMany(IReadOnlyCollection<EntityThumbnail> entities, Operation operation)
        {
            // Null or empty input yields an empty dictionary rather than an exception.
            if (entities == null ||  !entities.Any())
            {
                return new Dictionary<EntityThumbnail, EntityValidationResult>();
            }

            // Entities become dictionary keys, so two that compare equal make ToDictionary throw;
            // extension is passed as null because it only feeds the log messages.
            return entities.ToDictionary(
                x => x,
                x =>  ValidateBeforeAddOrUpdate(x.EntityId, x.EntityType, null, x.Content));
        }
        

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, which is logged and returned
        /// as a critical result with a code; for example id "42" with an empty type and empty
        /// content returns MissingEntityType without reaching the content check. Content counts as
        /// missing when it is null or zero-length.
        /// </summary>
        public EntityValidationResult ValidateBeforeAddOrUpdate(string entityId, string entityType, string extension, byte[] content)
        {
            if (string.IsNullOrEmpty(entityId))
            {
                // An entity, e.g. an item, can only have one thumbnail.
                // In other words, the EntityId value must not be null (or empty string).
                StockLog.MissingEntityIdForUploadedThumbnail($"EntityThumbnail(id={entityId},type={entityType},extension={extension})");
                return EntityValidationServiceBase.Critical("MissingEntityId");
            }
            if (string.IsNullOrEmpty(entityType))
            {
                StockLog.MissingEntityTypeForUploadedThumbnail($"EntityThumbnail(id={entityId},type={entityType},extension={extension})");
                return EntityValidationServiceBase.Critical("MissingEntityType");
            }
            if (content == null || !content.Any())
            {
                StockLog.MissingContentForUploadedThumbnail($"EntityThumbnail(id={entityId},type={entityType},extension={extension})");
                return EntityValidationServiceBase.Critical("MissingContent");
            }
            return EntityValidationServiceBase.Ok();
        }

        public EntityValidationResult ValidateBeforeDelete(string entityId, string entityType)
        {
            var resultDelete = ValidateDelete(entityId, entityType);
            if (resultDelete.IsCritical)
            {
                return resultDelete;
            }

            // The repository is queried only after the key pair passes; SingleOrDefault throws if
            // more than one stored thumbnail shares the pair, and when none exists a null Id is
            // handed to the base check.
            var entityThumbnail =
                Repository.Get().SingleOrDefault(x => x.EntityId == entityId && x.EntityType == entityType);

            return base.ValidateBeforeDelete(entityThumbnail?.Id);
        }

        protected override IDictionary<EntityThumbnail, EntityValidationResult> OnValidateBeforeDeleteMany(IReadOnlyCollection<EntityThumbnail> entities) =>
            ValidateMabyBeforeDelete(entities).AggregateCritical(x => base.OnValidateBeforeDeleteMany(x));

        private IDictionary<EntityThumbnail, EntityValidationResult> ValidateMabyBeforeDelete(IReadOnlyCollection<EntityThumbnail> entities)
        {
            if (entities == null || !entities.Any())
            {
                return new Dictionary<EntityThumbnail, EntityValidationResult>();
            }

            // Delete checks need only the key pair, so content is not inspected on this path.
            return entities.ToDictionary(
                x => x,
                y => ValidateDelete(y?.EntityId, y?.EntityType));
        }

        private EntityValidationResult ValidateDelete(string entityId, string entityType)
        {
            if (string.IsNullOrEmpty(entityId))
            {
                // An entity, e.g. an item, can only have one thumbnail.
                // In other words, the EntityId value must not be null (or empty string).
                StockLog.MissingEntityIdForUploadedThumbnail($"EntityThumbnail(id={entityId},type={entityType})");
                return EntityValidationServiceBase.Critical("MissingEntityId");
            }
            if (string.IsNullOrEmpty(entityType))
            {
                StockLog.MissingEntityTypeForUploadedThumbnail($"EntityThumbnail(id={entityId},type={entityType})");
                return EntityValidationServiceBase.Critical("MissingEntityType");
            }

            return EntityValidationServiceBase.Ok();
        }

        /// <summary>
        /// These explicit implementations forward the interface's bulk methods to the inherited
        /// methods of the same name.
        /// </summary>
        IDictionary<EntityThumbnail, EntityValidationResult> IManyEntitiesValidationService<EntityThumbnail>.ValidateBeforeAddMany(IReadOnlyCollection<EntityThumbnail> entities)
        {
            return ValidateBeforeAddMany(entities);
        }

        IDictionary<EntityThumbnail, EntityValidationResult> IManyEntitiesValidationService<EntityThumbnail>.ValidateBeforeUpdateMany(IReadOnlyCollection<EntityThumbnail> entities)
        {
            return ValidateBeforeUpdateMany(entities);
        }

        IDictionary<EntityThumbnail, EntityValidationResult> IManyEntitiesValidationService<EntityThumbnail>.ValidateBeforeDeleteMany(IReadOnlyCollection<EntityThumbnail> entities)
        {
            return ValidateBeforeDeleteMany(entities);
        }
    }
}

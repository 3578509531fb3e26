/*
 * Checks a new comment on a daily-use serialized item instance before it is added. The checks run
 * in a fixed order: the text must not be empty, the text must be at most 4000 characters, the
 * entity id must be set, and a serialized item instance with that id must exist. Each failure logs
 * an event with the current principal's customer id and the entity's string form, then returns a
 * critical result named for the failure. Only the first failing check is reported.
 */
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse.Validation
{
    public sealed class DailyUseSerializedItemInstanceCommentValidationService
        : EntityValidationServiceBase, IDailyUseSerializedItemInstanceCommentValidationService
    {
        private readonly IDailyUseSerializedItemInstanceService _instanceService;
        private readonly StockEventSource _log;

        public DailyUseSerializedItemInstanceCommentValidationService(IDailyUseSerializedItemInstanceService instanceService, StockEventSource log)
        {
            _instanceService = instanceService;
            _log = log;
        }

        public EntityValidationResult ValidateBeforeAdd(DailyUseSerializedItemInstanceComment entity)
        {
            // The customer id is read once, before any check, so that every failure event carries
            // it.
            var dashboardId = Thread.CurrentPrincipal.GetCustomerId();
            // The null-conditional makes a null entity fail here as CommentWithoutText. That is
            // why the later checks can dereference entity.
            if (string.IsNullOrEmpty(entity?.Text))
            {
                _log.CommentCannotBeWithoutText(
                    dashboardId,
                    nameof(Domain.Model.EventSource.Operation.Add),
                    entity?.ToString()
                );
                return Critical("CommentWithoutText");
            }

            // The bound is inclusive: 4000 characters pass and 4001 are rejected.
            if (entity.Text.Length > 4000)
            {
                _log.CommentMaximumLengthReached(
                    dashboardId,
                    nameof(Domain.Model.EventSource.Operation.Add),
                    entity?.ToString()
                );
                return Critical("MaximalCommentLengthReached");
            }

            if (string.IsNullOrEmpty(entity.EntityId))
            {
                _log.CommentMissingSerializedItemInstanceId(
                    dashboardId,
                    nameof(Domain.Model.EventSource.Operation.Add),
                    entity?.ToString()
                );
                return Critical("MissingSerializedItemInstanceId");
            }

            // The Where is only evaluated by the Any below, which stops at the first instance
            // whose Id matches.
            var serializedInstancesForComment = _instanceService.GetEntitiesViews(null).Where(x => x.Id == entity.EntityId);
            
            if (!serializedInstancesForComment.Any())
            {
                _log.CommentNonExistentSerializedItemInstance(
                    dashboardId,
                    nameof(Domain.Model.EventSource.Operation.Add),
                    entity?.ToString()
                );
                return Critical("NonExistentSerializedItemInstance");
            }

            return Ok();
        }
    }
}

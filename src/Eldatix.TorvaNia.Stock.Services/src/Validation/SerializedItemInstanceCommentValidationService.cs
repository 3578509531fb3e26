/*
 * Validates serialized item instance comments with one rule set shared by add and update. The
 * customer id is read from the current thread principal and used only for logging. Each check
 * returns at the first failure, before the base hook runs.
 */
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.Validation;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Services.Validation
{
    public sealed class SerializedItemInstanceCommentValidationService : StockEntityValidationService<SerializedItemInstanceComment>, ISerializedItemInstanceCommentValidationService
    {
        private readonly ISerializedItemInstanceRepository _serializedItemInstanceRepository;

        public SerializedItemInstanceCommentValidationService(ISerializedItemInstanceCommentRepository repository, ISerializedItemInstanceRepository serializedItemInstanceRepository, StockEventSource log) 
            : base(repository, log)
        {
            _serializedItemInstanceRepository = serializedItemInstanceRepository;
        }

        /// <summary>
        /// Checks run in order: text present, text at most 4000 characters (exactly 4000 is
        /// accepted), instance id present, and instance stored. A null entity fails the first check
        /// and is reported as CommentWithoutText, because the null-conditional access yields null
        /// text.
        /// </summary>
        protected override EntityValidationResult OnValidateBeforeAddOrUpdate(SerializedItemInstanceComment entity, Operation operation)
        {
            var devSdkCustomerId = Thread.CurrentPrincipal.GetCustomerId();
            if (string.IsNullOrEmpty(entity?.Text))
            {
                StockLog.CommentCannotBeWithoutText(devSdkCustomerId, operation.ToString(), entity?.ToString());
                return Critical("CommentWithoutText");
            }

            if (entity.Text.Length > 4000)
            {
                StockLog.CommentMaximumLengthReached(devSdkCustomerId, operation.ToString(), entity?.ToString());
                return Critical("MaximalCommentLengthReached");
            }

            if (string.IsNullOrEmpty(entity.EntityId))
            {
                StockLog.CommentMissingSerializedItemInstanceId(devSdkCustomerId, operation.ToString(), entity?.ToString());
                return Critical("MissingSerializedItemInstanceId");
            }

            // An instance id that is set but matches no stored instance is rejected here.
            if (!_serializedItemInstanceRepository.Get().Where(x => x.Id == entity.EntityId).Any())
            {
                StockLog.CommentNonExistentSerializedItemInstance(devSdkCustomerId, operation.ToString(), entity?.ToString());
                return Critical("NonExistentSerializedItemInstance");
            }

            return base.OnValidateBeforeAddOrUpdate(entity, operation);
        }
    }
}

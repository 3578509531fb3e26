/*
 * Validates documents attached to serialized item instances, together with the content stream
 * supplied with each one. The public add and update overloads first run the base entity validation
 * and return any critical result from it. They then require a non-null stream no longer than
 * MaxDocumentSize. The overridden hooks check that the referenced instance exists, that an update
 * keeps the same instance, and that no other document of that instance has the same name.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.Validation;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Domain.Model.EventSource;

namespace Eldatix.TorvaNia.Stock.Services.Validation
{
    public class SerializedItemDocumentValidationService : StockEntityValidationService<SerializedItemDocument>, ISerializedItemDocumentValidationService
    {
        /// <summary>
        /// Size limit in bytes, 10 * 1024 * 1024, so the integer division in the error parameter
        /// yields "10" for %MAX_SIZE_MB%. A stream of exactly this length passes, since only a
        /// greater length is rejected.
        /// </summary>
        internal const int MaxDocumentSize = 10485760;

        private readonly ISerializedItemInstanceRepository _instanceRepository;

        public SerializedItemDocumentValidationService(ISerializedItemDocumentRepository repository, ISerializedItemInstanceRepository serializedItemInstanceRepository, StockEventSource log)
            : base(repository, log)
        {
            _instanceRepository = serializedItemInstanceRepository;
        }

        /// <summary>
        /// Entity checks run before the stream checks, so an invalid document is reported as such
        /// even when its stream is also missing or too large.
        /// </summary>
        public EntityValidationResult ValidateBeforeAdd(SerializedItemDocument document, Stream stream)
        {
            var baseValidationResult = base.ValidateBeforeAdd(document);

            if (baseValidationResult.IsCritical)
            {
                return baseValidationResult;
            }

            if (stream == null)
            {
                StockLog.SerializedItemDocumentsMustHaveStreams(Thread.CurrentPrincipal.GetCustomerId(), document);
                return Critical("SerializedItemDocumentsMustHaveStreams");
            }

            if (stream.Length > MaxDocumentSize)
            {
                StockLog.MaximumFileSizeExceeded(Thread.CurrentPrincipal.GetCustomerId(), document, MaxDocumentSize);
                return Critical("MaximumFileSizeExceeded", new Dictionary<string, string> { { "%MAX_SIZE_MB%", (MaxDocumentSize / (1024 * 1024)).ToString() } });
            }

            return Ok();
        }

        /// <summary>
        /// Name uniqueness applies within one instance: two documents may share a name if they
        /// belong to different instances.
        /// </summary>
        protected override EntityValidationResult OnValidateBeforeAdd(SerializedItemDocument entity)
        {
            var serializedItemInstance = _instanceRepository.Get(entity.SerializedItemInstanceId);

            if (serializedItemInstance == null)
            {
                StockLog.NonExistentSerializedItemInstance(Thread.CurrentPrincipal.GetCustomerId(), entity.SerializedItemInstanceId);
                return Critical("NonExistentSerializedItemInstance");
            }

            var duplicateNameDocument = Repository.Get().FirstOrDefault(x => x.Name == entity.Name && x.SerializedItemInstanceId == serializedItemInstance.Id);

            if (duplicateNameDocument != null)
            {
                StockLog.NonUniqueNamesAreDisallowed(duplicateNameDocument, entity, Operation.Add);
                return Critical("HasNonUniqueName");
            }

            return base.OnValidateBeforeAdd(entity);
        }

        /// <summary>
        /// The document's own Id serves as the update id. A stream is required on update as well,
        /// under the same size limit as on add.
        /// </summary>
        public EntityValidationResult ValidateBeforeUpdate(SerializedItemDocument document, Stream stream)
        {
            var baseValidationResult = base.ValidateBeforeUpdate(document.Id, document);

            if (baseValidationResult.IsCritical)
            {
                return baseValidationResult;
            }

            if (stream == null)
            {
                StockLog.SerializedItemDocumentsMustHaveStreams(Thread.CurrentPrincipal.GetCustomerId(), document);
                return Critical("SerializedItemDocumentsMustHaveStreams");
            }

            if (stream.Length > MaxDocumentSize)
            {
                StockLog.MaximumFileSizeExceeded(Thread.CurrentPrincipal.GetCustomerId(), document, MaxDocumentSize);
                return Critical("MaximumFileSizeExceeded", new Dictionary<string, string> { { "%MAX_SIZE_MB%", (MaxDocumentSize / (1024 * 1024)).ToString() } });
            }

            return Ok();
        }

        /// <summary>
        /// Comparing against the stored document keeps a document from being moved to another
        /// instance. The duplicate-name query excludes the document's own id, so keeping its
        /// current name is allowed.
        /// </summary>
        protected override EntityValidationResult OnValidateBeforeUpdate(string id, SerializedItemDocument entity)
        {
            var original = Repository.Get(id);
            if (original.SerializedItemInstanceId != entity.SerializedItemInstanceId)
            {
                StockLog.SerializedItemInstanceReferenceCannotBeChanged(Thread.CurrentPrincipal.GetCustomerId(), entity);
                return Critical("SerializedItemInstanceReferenceCannotBeChanged");
            }

            var duplicateNameDocument = Repository.Get()
                .FirstOrDefault(
                    x => x.Name == entity.Name &&
                        x.SerializedItemInstanceId == entity.SerializedItemInstanceId &&
                        x.Id != id
                );

            if (duplicateNameDocument != null)
            {
                StockLog.NonUniqueNamesAreDisallowed(duplicateNameDocument, entity, Operation.Update);
                return Critical("HasNonUniqueName");
            }

            return base.OnValidateBeforeUpdate(id, entity);
        }
    }
}

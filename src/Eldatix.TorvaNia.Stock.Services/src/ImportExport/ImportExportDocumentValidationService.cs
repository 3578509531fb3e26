/*
 * Validates import/export documents by pairing a local payload check with a wrapped general
 * document validation service. For add and update, each document first gets a local result;
 * single-entity calls return a critical local result at once, and otherwise pass the entity and a
 * stream over its bytes to the wrapped service. Batch calls hand the local results to
 * AggregateCritical together with a delegate that runs the wrapped batch validation and casts its
 * keys back to ImportExportDocument. Delete and get run no local checks and go straight to the
 * wrapped service.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Validation.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Validation;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
    public class ImportExportDocumentValidationService : EntityValidationServiceBase, IImportExportDocumentValidationService, IManyEntitiesValidationService<ImportExportDocument>
    {
        private readonly IDocumentValidationService _documentValidationService;
        private readonly StockEventSource _log;
        private readonly IDocumentRepository _documentRepository;

        public ImportExportDocumentValidationService(IDocumentRepository documentRepository,
                                                     IDocumentValidationService documentValidationService,
                                                     StockEventSource log)
        {
            _documentValidationService = documentValidationService;
            _documentRepository = documentRepository;
            _log = log;
        }

        public EntityValidationResult ValidateBeforeAdd(ImportExportDocument entity)
        {
            // The one-element array gives a one-entry dictionary, so Single always finds exactly
            // one result.
            var entityVal = ValidateAddMany(new[] { entity }).Single().Value;
            if (entityVal.IsCritical)
            {
                return entityVal;
            }

            // Receives null as the stream when the document has no Data, which for an external
            // document is the only case that gets here.
            return _documentValidationService.ValidateBeforeAdd(entity, GetDocumentStream(entity));
        }

        public IDictionary<ImportExportDocument, EntityValidationResult> ValidateBeforeAddMany(IReadOnlyCollection<ImportExportDocument> entities)
        {
            return ValidateAddMany(entities)
                .AggregateCritical(x => _documentValidationService.ValidateBeforeAddMany(x)
                    .ToDictionary(a => (ImportExportDocument) a.Key, y => y.Value));
        }

        private IDictionary<ImportExportDocument, EntityValidationResult> ValidateAddMany(IReadOnlyCollection<ImportExportDocument> entities)
        {
            // Null and empty batches both yield an empty dictionary instead of throwing.
            if (entities == null || !entities.Any())
            {
                return new Dictionary<ImportExportDocument, EntityValidationResult>();
            }

            // ToDictionary throws ArgumentException if two entities compare equal as keys, so a
            // batch must not hold the same document twice.
            return entities.ToDictionary(x => x, y => Validate(y, Operation.Add));
        }

        public EntityValidationResult ValidateBeforeDelete(string id)
        {
            return _documentValidationService.ValidateBeforeDelete(id);
        }

        public IDictionary<ImportExportDocument, EntityValidationResult> ValidateBeforeDeleteMany(IReadOnlyCollection<ImportExportDocument> entities)
        {
            // Cast on a collection already typed as ImportExportDocument only turns it into the
            // array the wrapped service takes.
            return _documentValidationService.ValidateBeforeDeleteMany(entities.Cast<ImportExportDocument>().ToArray())
                .ToDictionary(x => (ImportExportDocument)x.Key, x => x.Value);
        }

        public EntityValidationResult ValidateBeforeGet(string id)
        {
            return _documentValidationService.ValidateBeforeGet(id);
        }

        public EntityValidationResult ValidateBeforeUpdate(string id, ImportExportDocument entity)
        {
            // Mirrors ValidateBeforeAdd: the local update check decides first, and only a
            // non-critical result reaches the wrapped service with the document stream.
            var entityVal = ValidateUpdateMany(new[] { entity }).Single().Value;
            if (entityVal.IsCritical)
            {
                return entityVal;
            }

            return _documentValidationService.ValidateBeforeUpdate(entity, GetDocumentStream(entity));
        }

        public IDictionary<ImportExportDocument, EntityValidationResult> ValidateBeforeUpdateMany(IReadOnlyCollection<ImportExportDocument> entities)
        {
            return ValidateUpdateMany(entities)
                .AggregateCritical(x => _documentValidationService.ValidateBeforeUpdateMany(x)
                    .ToDictionary(a => (ImportExportDocument)a.Key, y => y.Value));
        }

        private IDictionary<ImportExportDocument, EntityValidationResult> ValidateUpdateMany(IReadOnlyCollection<ImportExportDocument> entities)
        {
            if (entities == null || !entities.Any())
            {
                return new Dictionary<ImportExportDocument, EntityValidationResult>();
            }
            
            return entities.ToDictionary(x => x, y => Validate(y, Operation.Update));
        }

        /// <summary>
        /// The rule is the same for add and update; the operation is only passed to the logger.
        /// </summary>
        private EntityValidationResult Validate(ImportExportDocument entity, Operation operation)
        {
            // An internal document must carry its bytes, e.g. Internal with Data null is critical.
            if (entity.ReferenceType == ReferenceType.Internal && entity.Data == null)
            {
                _log.InternalDocumentCannotBeImportedWithoutStream(entity, operation);
                return Critical("InternalDocumentsMustBeImportedWithStream");
            }

            // An external document must not carry bytes; reference types other than Internal and
            // External pass both checks.
            if (entity.ReferenceType == ReferenceType.External && entity.Data != null)
            {
                _log.ExternalDocumentCannotBeImportedWithStream(entity, operation);
                return Critical("ExternalDocumentCannotBeImportedWithStream");
            }

            return Ok();
        }

        /// <summary>
        /// Public and static so callers can build the same stream; returns null for a null document
        /// or null Data, and each call wraps the same byte array in a new MemoryStream.
        /// </summary>
        public static Stream GetDocumentStream(ImportExportDocument document)
        {
            if (document?.Data != null)
            {
                return new MemoryStream(document.Data);
            }
            return null;
        }
    }
}

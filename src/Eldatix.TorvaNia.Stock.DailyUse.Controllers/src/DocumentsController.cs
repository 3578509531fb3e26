/*
 * Gives read-only OData access to daily-use documents; the base gets an empty validation service
 * and the name of its Get action.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Controllers
{
    using Eldatix.TorvaNia.Application;
    using Eldatix.TorvaNia.Domain.Services.Validation;
    using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;

    public class DocumentsController : ReadOnlyEntityController<Document>
    {
        public DocumentsController(IDailyUseDocumentService documentService)
            : base(documentService, new EmptyValidationService<Document>(), nameof(Get))
        {
        }
    }
}

/*
 * Read-only entity controller for serialized item documents, wired to the document service and
 * validation service, with "Get" passed on to the base controller.
 */
using Eldatix.TorvaNia.Application;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Contracts.Validation;

namespace Eldatix.TorvaNia.Stock.DailyUse.Controllers
{
    public class SerializedItemDocumentsController : ReadOnlyEntityController<SerializedItemDocument>
    {
        public SerializedItemDocumentsController(ISerializedItemDocumentService entityService, ISerializedItemDocumentValidationService validationService) : base(entityService, validationService, "Get")
        {
        }
    }
}

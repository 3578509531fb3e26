/*
 * Serves custom field list items read-only through ReadOnlyEntityController, handing the base
 * constructor the list item service, an EmptyValidationService and the action name "Get".
 */
using Microsoft.AspNet.OData;
using Eldatix.TorvaNia.Application;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation;
using Eldatix.TorvaNia.Stock.Contracts.Services;

namespace Eldatix.TorvaNia.Stock.DailyUse.Controllers
{
    public class CustomFieldListItemsController : ReadOnlyEntityController<CustomFieldListItem>
    {
        public CustomFieldListItemsController(ICustomFieldListItemService service)
            : base(service, new EmptyValidationService<CustomFieldListItem>(), "Get")
        {
        }
    }
}

/*
 * Exposes item categories read-only through the shared base controller, passing it the category
 * service, the category validation service and the "Get" action name.
 */
using Eldatix.TorvaNia.Application;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Contracts.Validation;

namespace Eldatix.TorvaNia.Stock.DailyUse.Controllers
{
    public class ItemCategoriesController : ReadOnlyEntityController<Eldatix.TorvaNia.Stock.ItemCategory>
    {
        public ItemCategoriesController(IItemCategoryService service,
            IItemCategoryValidationService validationService) : base(service, validationService, "Get")
        {
        }
    }
}

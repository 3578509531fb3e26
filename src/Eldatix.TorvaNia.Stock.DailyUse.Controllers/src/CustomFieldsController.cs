/*
 * Serves custom fields read-only through ReadOnlyEntityController and adds a GET action that
 * returns the collection produced by GetNewOrLegacy on the daily-use item custom field value
 * service.
 */
using System.Collections.Generic;
using System.Web.Http;
using Microsoft.AspNet.OData;
using Eldatix.TorvaNia.Application;
using Eldatix.TorvaNia.Application.Extensions;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation;
using Eldatix.TorvaNia.Stock.Contracts.Services;

namespace Eldatix.TorvaNia.Stock.DailyUse.Controllers
{
    public class CustomFieldsController : ReadOnlyEntityController<CustomField>
    {
        private readonly IDailyUseItemCustomFieldValueService _itemCustomFieldValueService;

        public CustomFieldsController(ICustomFieldService service, IDailyUseItemCustomFieldValueService itemCustomFieldValueService)
            : base(service, new EmptyValidationService<CustomField>(), "Get")
        {
            // GetNewOrLegacy is called on this service, not on the ICustomFieldService passed to
            // the base, so both must be injected.
            _itemCustomFieldValueService = itemCustomFieldValueService;
        }

        [HttpGet]
        public ICollection<CustomField> GetNewOrLegacy()
        {
            return _itemCustomFieldValueService.GetNewOrLegacy();
        }
    }
}

/*
 * Serves daily-use code entities through the shared DailyUseEntityController base, handing it the
 * daily-use service, the validation service and the code-entity service, and adds no endpoints or
 * behaviour of its own.
 */
using System.Web.Http;
using Microsoft.AspNet.OData;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Services;

namespace Eldatix.TorvaNia.Stock.DailyUse.Controllers
{
    public class CodeEntitiesController : DailyUseEntityController<DailyUseCodeEntity, CodeEntity, CodeEntityView>
    {
        public CodeEntitiesController(IDailyUseCodeEntityService service, IDailyUseCodeEntityValidationService validationService, ICodeEntityService entityService) : base(service, validationService, entityService)
        {
            
        }
    }
}

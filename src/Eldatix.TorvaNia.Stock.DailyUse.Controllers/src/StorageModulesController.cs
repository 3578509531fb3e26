/*
 * Exposes daily-use storage modules over OData, inheriting the generic entity endpoints from its
 * base and adding two Lantario-specific actions. GetViews returns a query scoped to the calling
 * device, which OData query options then filter. AssignLantarioDataMatrixCode reads an id and a
 * code from the action parameters and validates the pair for the calling device. It asks the
 * Lantario service to assign the code only after that check passes, and maps a critical validation
 * to 400 and a missing result to 404.
 */
using System.Linq;
using System.Security.Principal;
using System.Web.Http;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Query;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Application.Extensions;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Services;

namespace Eldatix.TorvaNia.Stock.DailyUse.Controllers
{
    public class StorageModulesController : DailyUseEntityController<
        DailyUseStorageModule,
        Eldatix.TorvaNia.Stock.StorageModule,
        StorageModuleView>
    {
        /// <summary>
        /// These keys must match the parameter names the OData action is declared with, or the
        /// lookups in AssignLantarioDataMatrixCode fail.
        /// </summary>
        internal const string StorageModuleIdParameterName = "id";
        internal const string DataMatrixCodeParameterName = "code";

        private readonly IDailyUseStorageModuleValidationService _dailyUseStorageModuleValidationService;
        private readonly IDailyUseLantarioStorageModuleService _lantarioStorageModuleService;

        public StorageModulesController(
            IDailyUseStorageModuleService service,
            IDailyUseStorageModuleValidationService validationService,
            IStorageModuleService storageModuleService,
            IDailyUseLantarioStorageModuleService lantarioStorageModuleService)
            : base(service, validationService, storageModuleService)
        {
            // The same validation instance also goes to the base constructor. It is kept here
            // under its specific interface for the Lantario code check.
            _dailyUseStorageModuleValidationService = validationService;
            _lantarioStorageModuleService = lantarioStorageModuleService;
        }

        [HttpGet]
        [EnableQuery]
        public IQueryable<LantarioStorageModuleView> GetViews()
        {
            return _lantarioStorageModuleService.GetLantarioViews(Request.GetDeviceId());
        }

        [HttpPost]
        public IHttpActionResult AssignLantarioDataMatrixCode(ODataActionParameters parameters)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            var id = (string)parameters[StorageModuleIdParameterName];
            var code = (string)parameters[DataMatrixCodeParameterName];
            var validationResult = _dailyUseStorageModuleValidationService.ValidateLantarioDataMatrixCodeAssign(Request.GetDeviceId(), id, code);

            // A critical result stops the request before any assignment, so the service call below
            // only sees pairs the validator did not flag for this device.
            if (validationResult.IsCritical)
            {
                return BadRequest(validationResult.ToString());
            }

            var view = _lantarioStorageModuleService.AssignLantarioDataMatrixCode(id, code, Request.GetDeviceId());

            // A null result from the service is reported as 404 rather than as a failure.
            if (view is null)
            {
                return NotFound();
            }

            return Ok(view);
        }
    }
}

/*
 * Serves tray storage modules per storage device and updates one module at a time. GetViews
 * validates the storage device id before returning a query scoped to the calling device for OData
 * to filter. Update checks model state and copies the posted tray view onto a new daily-use module
 * with the object copier. It then validates that module for the device, saves it under its own id
 * and returns the copied module.
 */
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using Microsoft.AspNet.OData;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Application.Extensions;

namespace Eldatix.TorvaNia.Stock.DailyUse.Controllers
{
    public class TrayStorageModuleController : ODataController
    {
        public const string StorageDeviceIdParameterName = "storageDeviceId";

        /// <summary>
        /// Used only by Transform to copy view properties onto a new module instance.
        /// </summary>
        private readonly ObjectCopier _copier;
        private readonly ITrayStorageModuleService _trayModuleService;
        private readonly ITrayStorageModuleValidationService _trayModuleValidationService;
        private readonly IDailyUseStorageModuleService _storageModuleViewService;
        private readonly IDailyUseStorageModuleValidationService _storageModuleValidationService;

        public TrayStorageModuleController(
            ITrayStorageModuleService trayModuleService,
            ITrayStorageModuleValidationService trayModuleValidationService,
            IDailyUseStorageModuleService storageModuleViewService,
            IDailyUseStorageModuleValidationService storageModuleValidationService,
            ObjectCopier copier)
        {
            _copier = copier;
            _trayModuleService = trayModuleService;
            _trayModuleValidationService = trayModuleValidationService;
            _storageModuleViewService = storageModuleViewService;
            _storageModuleValidationService = storageModuleValidationService;
        }

        [HttpPost]
        [EnableQuery]
        public IQueryable<TrayStorageModuleView> GetViews(
            [FromBody] ODataActionParameters parameters)
        {
            var storageDeviceId = (string)parameters[StorageDeviceIdParameterName];
            // A critical result for the device id stops the request with 400 before any query is
            // built.
            var validationResult = _trayModuleValidationService.OnValidateBeforeGetTrayModules(storageDeviceId);
            if (validationResult.IsCritical)
            {
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.BadRequest)
                    { Content = new StringContent(validationResult.ToString()) });
            }

            return _trayModuleService.GetViews(Request.GetDeviceId(), storageDeviceId);
        }

        [HttpPost]
        public IHttpActionResult Update(TrayStorageModuleView storageModuleView)
        {
            if (!ModelState.IsValid)
            {
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.BadRequest)
                    { Content = new StringContent(ModelState.ToString()) });
            }

            // Validation and saving work on the copied module, not on the posted view, so only
            // what Transform puts on the module reaches them.
            var storageModule = Transform(storageModuleView);

            var validationResult = _storageModuleValidationService.ValidateBeforeTrayModuleUpdate(Request.GetDeviceId(), storageModule);
            if (validationResult.IsCritical)
            {
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.BadRequest)
                { Content = new StringContent(validationResult.ToString()) });
            }

            // The key passed here is the Id copied over from the view.
            _storageModuleViewService.Update(storageModule, storageModule.Id);
            // Returns the copied module, not anything produced by the service.
            return Ok(storageModule);
        }

        private DailyUseStorageModule Transform(TrayStorageModuleView view)
        {
            // Properties the copier does not set keep the defaults of a new DailyUseStorageModule.
            var moduleData = new DailyUseStorageModule();
            _copier.CopyProperties(view, moduleData);
            return moduleData;
        }
    }
}

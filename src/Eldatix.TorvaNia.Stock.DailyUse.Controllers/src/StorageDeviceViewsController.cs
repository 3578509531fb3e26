/*
 * Serves storage device views for the calling device, and previews or applies device configuration
 * files. Preview and apply both read a storage device id and a file path from the action
 * parameters. Each looks up the device's manufacturer through the same device-scoped view query,
 * reads the file at that path here, and picks a configuration-service method by manufacturer.
 * Preview reports whether the file would change anything and, only if so, includes the previewed
 * configuration. Apply runs the matching rescan and answers 204 when it succeeds. A device not
 * visible to the caller yields NonExistentStorageDevice.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Query;
using Eldatix.TorvaNia.Application.Extensions;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Contracts.Validation;
using Eldatix.TorvaNia.Stock.Lookups;
using ODataStockLocation = Eldatix.TorvaNia.Stock.StockLocation;

namespace Eldatix.TorvaNia.Stock.DailyUse.Controllers
{
    public class StorageDeviceViewsController : ODataController
    {
        /// <summary>
        /// Keys into ODataActionParameters, which is a dictionary. The storage device id and file
        /// path are read with the indexer, so a missing key throws KeyNotFoundException. Modules is
        /// checked with ContainsKey first and stays optional.
        /// </summary>
        internal const string StorageDeviceIdParameterName = "storageDeviceId";
        internal const string FilePathParameterName = "filePath";
        internal const string ModulesParameterName = "modules";

        private readonly IStorageDeviceViewService _service;
        private readonly IDeviceConfigurationValidationService _deviceConfigurationValidationService;
        private readonly IDeviceConfigurationService _deviceConfigurationService;

        public StorageDeviceViewsController(IStorageDeviceViewService service, IDeviceConfigurationService deviceConfigurationService, IDeviceConfigurationValidationService deviceConfigurationValidationService)
        {
            _service = service;
            _deviceConfigurationService = deviceConfigurationService;
            _deviceConfigurationValidationService = deviceConfigurationValidationService;
        }

        [EnableQuery]
        public IQueryable<StorageDeviceView> Get()
        {
            return _service.GetStorageDevicesView(Request.GetDeviceId());
        }

        /// <summary>
        /// Bound as a POST action. Its parameters are not read, so the result depends only on the
        /// device id.
        /// </summary>
        [HttpPost]
        [EnableQuery]
        public IQueryable<StorageDeviceView> GetUninitialized(ODataActionParameters parameters)
        {
            return _service.GetUninitializedStorageDeviceViews(Request.GetDeviceId());
        }

        [HttpPost]
        [EnableQuery]
        public IHttpActionResult PreviewConfiguration([FromBody] ODataActionParameters parameters)
        {
            // Requires the GetLocation privilege on the StockLocation resource. A refusal is
            // thrown as a 403 whose body is the text Forbidden, rather than being returned.
            if (!Request.CheckAccess(PrivilegeCode.GetLocation.ToString(), new[] { typeof(ODataStockLocation).Name }))
            {
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.Forbidden)
                { Content = new StringContent(HttpStatusCode.Forbidden.ToString()) });
            }

            var storageDeviceId = (string)parameters[StorageDeviceIdParameterName];
            var filePath = (string)parameters[FilePathParameterName];

            // Filters the caller's device-scoped views by id, so a device that exists but is not
            // visible to this caller also yields null. An empty or whitespace-only manufacturer is
            // treated the same as a missing device.
            var manufacturer = _service.GetStorageDevicesView(Request.GetDeviceId()).Where(x => x.Id == storageDeviceId).Select(x => x.Manufacturer).FirstOrDefault();

            if (string.IsNullOrWhiteSpace(manufacturer))
            {
                return BadRequest("NonExistentStorageDevice");
            }

            bool hasConfigChanges = false;
            // Only the manufacturer tests below lead to a file check. Any other manufacturer
            // leaves hasConfigChanges false without reading the file, so the preview reports no
            // changes and carries no configuration.
            if (manufacturer == "Lista2023")
            {
                string fileContents = System.IO.File.ReadAllText(filePath);
                // An empty or whitespace-only file is rejected before the comparison, and the same
                // check repeats in each branch.
                if (string.IsNullOrWhiteSpace(fileContents))
                {
                    return BadRequest("InvalidConfigFileFormat");
                }
                hasConfigChanges = _deviceConfigurationService.HasLista2023ConfigurationChanges(storageDeviceId, fileContents);
            }
            else if (manufacturer == "SignifiToolbox")
            {
                string fileContents = System.IO.File.ReadAllText(filePath);
                if (string.IsNullOrWhiteSpace(fileContents))
                {
                    return BadRequest("InvalidConfigFileFormat");
                }
                hasConfigChanges = _deviceConfigurationService.HasSignifiToolboxConfigurationChanges(storageDeviceId, fileContents);
            }
            else if (manufacturer == "AhnoSmartLock" || manufacturer == "AhnoToolAssembly")
            {
                string fileContents = System.IO.File.ReadAllText(filePath);
                if (string.IsNullOrWhiteSpace(fileContents))
                {
                    return BadRequest("InvalidConfigFileFormat");
                }
                // Both manufacturer values tested in this branch share this comparison.
                hasConfigChanges = _deviceConfigurationService.HasAhnoSmartLockConfigurationChanges(storageDeviceId, fileContents);
            }

            // PreviewConfiguration receives the path, not the contents read above, and is called
            // only when changes were found. ToArray materializes its result into the response.
            return Ok(new StorageDeviceConfigurationPreview()
            {
                Id = storageDeviceId,
                HasChanges = hasConfigChanges,
                Configuration = hasConfigChanges ? _service.PreviewConfiguration(storageDeviceId, filePath).ToArray() : null
            });
        }

        [HttpGet]
        public IHttpActionResult GetConfiguration([FromODataUri] string storageDeviceId)
        {
            if (!ModelState.IsValid)
            {
                // An invalid model throws a 400 with no body, whereas ApplyConfiguration returns
                // the model state.
                throw new HttpResponseException(HttpStatusCode.BadRequest);
            }

            // This action always passes null as the third argument.
            var configuration = _service.GetConfiguration(Request.GetDeviceId(), storageDeviceId, null);
            return Ok(configuration);
        }

        [HttpPost]
        public IHttpActionResult ApplyConfiguration(ODataActionParameters parameters)
        {
            // The privilege check comes before model validation, so an unauthorized caller gets
            // 403 even when the input is invalid.
            if (!Request.CheckAccess(PrivilegeCode.GetLocation.ToString(), new[] { typeof(ODataStockLocation).Name }))
            {
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.Forbidden)
                { Content = new StringContent(HttpStatusCode.Forbidden.ToString()) });
            }

            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            var filePath = (string)parameters[FilePathParameterName];
            var storageDeviceId = (string)parameters[StorageDeviceIdParameterName];
            string[] modules = null;
            if (parameters.ContainsKey(ModulesParameterName))
            {
                // When present, modules is copied to an array; when absent it stays null and is
                // passed on as null to the family rescan below.
                modules = ((IEnumerable<string>)parameters[ModulesParameterName]).ToArray();
            }

            var manufacturer = _service.GetStorageDevicesView(Request.GetDeviceId()).Where(x => x.Id == storageDeviceId).Select(x => x.Manufacturer).FirstOrDefault();
            if (string.IsNullOrWhiteSpace(manufacturer))
            {
                return BadRequest("NonExistentStorageDevice");
            }

            // The family test runs before the exact manufacturer comparisons, so a manufacturer it
            // accepts never reaches them.
            if (StorageDeviceType.IsLantarioFamily(manufacturer))
            {
                // Only this branch reads the file as lines and validates them before rescanning; a
                // critical result returns 400 with the validation text.
                string[] fileLines = System.IO.File.ReadAllLines(filePath);

                var result = _deviceConfigurationValidationService.Validate(storageDeviceId, fileLines);
                if (result.IsCritical)
                    return this.BadRequest(result.ToString());

                var success = _deviceConfigurationService.RescanLantario(storageDeviceId, fileLines, modules);
                if (!success)
                    return BadRequest();
            }
            else if (manufacturer == "AutoCribAutoLockerFX")
            {
                string txt = System.IO.File.ReadAllText(filePath);
                // Each remaining branch passes the whole text to its rescan method and turns a
                // false result into a 400 with no body.
                var success = _deviceConfigurationService.RescanAutoCribAutoLockerFX(storageDeviceId, txt);
                if (!success)
                    return BadRequest();
            }
            else if (manufacturer == "Lista2023")
            {
                string txt = System.IO.File.ReadAllText(filePath);
                var success = _deviceConfigurationService.RescanLista2023(storageDeviceId, txt);
                if (!success)
                    return BadRequest();
            }
            else if (manufacturer == "SignifiToolbox")
            {
                string txt = System.IO.File.ReadAllText(filePath);
                var success = _deviceConfigurationService.RescanSignifiToolbox(storageDeviceId, txt);
                if (!success)
                    return BadRequest();
            }
            else if (manufacturer == "AhnoSmartLock" || manufacturer == "AhnoToolAssembly")
            {
                string txt = System.IO.File.ReadAllText(filePath);
                var success = _deviceConfigurationService.RescanAhnoSmartLock(storageDeviceId, txt);
                if (!success)
                    return BadRequest();
            }
            else
            {
                // An unrecognised manufacturer is refused here, whereas PreviewConfiguration
                // answers the same case with a preview reporting no changes.
                return BadRequest();
            }

            return StatusCode(HttpStatusCode.NoContent);
        }
    }
}

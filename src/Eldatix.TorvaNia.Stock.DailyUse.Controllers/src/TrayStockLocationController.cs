/*
 * Manages tray stock locations of storage modules for the calling device: it queries them per
 * module, deletes all of a module's locations, and saves a batch. SaveMany updates names,
 * validates the batch, cleans the affected module locations, then validates and stores each
 * location in turn. Finally it pushes the new module configuration to the vending-machines client
 * for every touched storage device whose manufacturer matches a fixed value. The client is built
 * lazily, so requests that reach no such device never create it.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Web.Http;
using Microsoft.AspNet.OData;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Newtonsoft.Json;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.VendingMachines.Client.Contracts;
using Eldatix.TorvaNia.VendingMachines.Client.Proxies;
using Eldatix.TorvaNia.Application.Extensions;

namespace Eldatix.TorvaNia.Stock.DailyUse.Controllers
{
    public class TrayStockLocationController : ODataController
    {
        /// <summary>
        /// Action parameter keys, which must match the names the OData actions declare.
        /// </summary>
        public const string EntitiesParameterName = "entities";
        public const string StorageModuleIdParameterName = "storageModuleId";
        public const string StorageDeviceIdParameterName = "storageDeviceId";

        private readonly ITrayStockLocationService _locationService;
        private readonly ITrayStockLocationValidationService _locationValidationService;
        private readonly IStorageDeviceViewService _storageDeviceViewService;
        private readonly IStorageDeviceRepository _storageDeviceRepository;
        /// <summary>
        /// Wrapping the factory call in Lazy defers creating the client until
        /// SendModuleConfiguration first reads it.
        /// </summary>
        private readonly Lazy<IVendingMachinesClient> _vendingMachinesClientLazy;

        private IVendingMachinesClient VendingMachinesClient => _vendingMachinesClientLazy.Value;

        public TrayStockLocationController(
            ITrayStockLocationService service,
            ITrayStockLocationValidationService validationService,
            IStorageDeviceViewService storageDeviceViewService,
            IStorageDeviceRepository storageDeviceRepository,
            IVendingMachineClientFactory vendingMachineClientFactory)
        {
            _locationService = service;
            _locationValidationService = validationService;
            _storageDeviceViewService = storageDeviceViewService;
            _storageDeviceRepository = storageDeviceRepository;
            _vendingMachinesClientLazy = new Lazy<IVendingMachinesClient>(vendingMachineClientFactory.Create);
        }

        /// <summary>
        /// A POST action takes the ids from the body, while EnableQuery still applies OData query
        /// options to the returned query.
        /// </summary>
        [HttpPost]
        [EnableQuery]
        public IQueryable<ItemAssignmentTrayStockLocationView> GetForModule(
            [FromBody] ODataActionParameters parameters)
        {
            var storageDeviceId = (string)parameters[StorageDeviceIdParameterName];
            var storageModuleId = (string)parameters[StorageModuleIdParameterName];

            return _locationService.GetForModule(Request.GetDeviceId(), storageDeviceId, storageModuleId);
        }

        [HttpPost]
        public IHttpActionResult DeleteAll([FromBody] ODataActionParameters parameters)
        {
            var storageModuleId = (string)parameters[StorageModuleIdParameterName];
            _locationService.DeleteAll(Request.GetDeviceId(), storageModuleId);
            return StatusCode(HttpStatusCode.NoContent);
        }

        [HttpPost]
        public IHttpActionResult SaveMany([FromBody] ODataActionParameters entities)
        {
            if (!ModelState.IsValid)
            {
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.BadRequest)
                    { Content = new StringContent(ModelState.ToString()) });
            }

            // The entities value is turned back into text and parsed as a JSON array of location
            // views, so its string form must be that JSON.
            var locations = JsonConvert.DeserializeObject<TrayStockLocationView[]>(entities[EntitiesParameterName].ToString());
            // This step runs before both validations, so whatever it changes in the views is what
            // the validators check.
            _locationService.UpdateTrayLocationNames(locations);

            var validationResult = _locationValidationService.OnValidateTrayLocationsBeforeUpdate(locations);
            if (validationResult.IsCritical)
            {
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.BadRequest)
                { Content = new StringContent(validationResult.ToString()) });
            }

            // The clean step runs once for the whole batch, after the batch check and before any
            // item is saved.
            _locationService.CleanTrayModuleLocations(locations, Request.GetDeviceId());

            foreach (var trayStockLocation in locations)
            {
                // A critical result for one item ends the request with 400. By then the clean step
                // has already run and the items before it have already been passed to AddOrUpdate.
                // The configuration push is then skipped.
                validationResult = _locationValidationService.OnValidateBeforeAddOrUpdate(trayStockLocation, Operation.CRU);

                if (validationResult.IsCritical)
                {
                    throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.BadRequest)
                    { Content = new StringContent(validationResult.ToString()) });
                }

                _locationService.AddOrUpdate(trayStockLocation, Request.GetDeviceId());
            }

            SendModuleConfiguration(locations);

            return StatusCode(HttpStatusCode.NoContent);
        }

        private void SendModuleConfiguration(TrayStockLocationView[] trayStockLocations)
        {
            var updatedStorageDeviceIds = trayStockLocations.Select(x => x.StorageDeviceId).Distinct();
            // Only repository devices with the fixed manufacturer value and an id among the saved
            // ones get a configuration push. All other devices are skipped without notice.
            var lantarioIds = _storageDeviceRepository.Get().Where(x => x.Manufacturer == "GalritoCompact" && updatedStorageDeviceIds.Contains(x.Id)).Select(x => x.Id).ToArray();

            for (var i = 0; i < lantarioIds.Length; i++)
            {
                var storageDeviceId = lantarioIds[i];
                // Module ids are taken only from this device's locations and deduplicated.
                // Example: saved locations on devices A (modules m1, m1, m2) and B (m3), with only
                // A matching, give one update for A with modules m1 and m2.
                var updatedModuleViews = _storageDeviceViewService.GetConfiguration(Request.GetDeviceId(), storageDeviceId,
                    trayStockLocations.Where(x => x.StorageDeviceId == storageDeviceId).Select(x => x.StorageModuleId).Distinct().ToArray());

                // Each module view and its stock locations are copied into proxy arrays, and the
                // customer id comes from the current principal.
                VendingMachinesClient.UpdateConfigurationAsync(new UpdateConfigurationProxy
                {
                    CustomerId = Thread.CurrentPrincipal.GetCustomerId(),
                    DeviceId = Request.GetDeviceId(),
                    StorageDeviceId = storageDeviceId,
                    Modules = updatedModuleViews.Select(x => new StorageModuleInfoProxy
                    {
                        Id = x.Id,
                        IsControlled = x.IsControlled,
                        LocationsCount = x.LocationsCount,
                        StockLocations = x.StockLocations.Select(l => new StockLocationInfoProxy
                        {
                            Id = l.Id,
                            Name = l.Name,
                            SizeX = l.SizeX,
                            SizeY = l.SizeY,
                            X = l.X,
                            Y = l.Y
                        }).ToArray()
                    }).ToArray()
                });
            }
        }
    }
}

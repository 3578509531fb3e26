/*
 * Assigns a data matrix code to a storage module on a device, derives position codes for the
 * module's stock locations from it, and lists modules with their codes.
 * AssignLantarioDataMatrixCode first takes the code away from any other module that holds it and
 * strips that module's location codes. It then stores the code for the requested module and
 * rebuilds the codes of each of its locations. GetAllPositionCodes turns the module code and the
 * location widths into position codes, and ReplaceStockLocationCodes writes them and logs the
 * change. Every lookup goes through per-device entity views, so all steps of a call use the same
 * deviceId.
 */
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Lookups;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public class DailyUseLantarioStorageModuleService : IDailyUseLantarioStorageModuleService
    {
        /// <summary>
        /// Module codes are stored under this entity type and location codes under
        /// LocationEntityType, so the two sets are kept apart only by this value.
        /// </summary>
        private const string EntityType = "StorageModule";
        private const string LocationEntityType = "StockLocation";
        private readonly IDailyUseCodeEntityService _codeEntityService;
        private readonly IDailyUseStockLocationService _stockLocationService;
        private readonly IDailyUseStorageModuleService _storageModuleService;
        private readonly IStorageDeviceRepository _storageDeviceRepository;

        public DailyUseLantarioStorageModuleService(
            IDailyUseCodeEntityService codeEntityService,
            IDailyUseStockLocationService stockLocationService,
            IDailyUseStorageModuleService storageModuleService,
            IStorageDeviceRepository storageDeviceRepository)
        {
            _codeEntityService = codeEntityService;
            _stockLocationService = stockLocationService;
            _storageModuleService = storageModuleService;
            _storageDeviceRepository = storageDeviceRepository;
        }

        public LantarioStorageModuleView AssignLantarioDataMatrixCode(string id, string code, string deviceId)
        {
            // First throws if the id is not among the device's modules. The view supplies the name
            // used in logging and the fields of the returned result.
            var storageModuleView = _storageModuleService.GetEntitiesViews(deviceId).Where(x => x.Id == id).First();
            StockLocationView[] stockLocationViews = null;

            // SingleOrDefault throws if more than one main module code with this value exists on
            // the device.
            var moduleEntityCode = _codeEntityService.GetEntitiesViews(deviceId)
                .SingleOrDefault(x => x.EntityType == EntityType
                                && x.CodeType == CodeType.Main 
                                && x.Code == code);
            // The code belongs to another module, so its record is removed. That module's location
            // codes are deleted too, because they were derived from the code being taken away.
            if (moduleEntityCode != null && moduleEntityCode.EntityId != id)
            {
                _codeEntityService.Delete(moduleEntityCode.Id);

                stockLocationViews = _stockLocationService.GetEntitiesViews(deviceId).Where(x => x.StorageModuleId == moduleEntityCode.EntityId).ToArray();
                foreach(var stockLocationView in stockLocationViews)
                {
                    RemoveStockLocationCodes(stockLocationView, deviceId);
                }
            }

            // Looked up again by module id after the possible deletion above, to find the code
            // this module holds now.
            moduleEntityCode = _codeEntityService.GetEntitiesViews(deviceId)
                .SingleOrDefault(x => x.EntityType == EntityType
                                && x.CodeType == CodeType.Main 
                                && x.EntityId == id);
            // Runs when the module has no code or a different one, so an already assigned code
            // writes nothing. With a null code and no record, null equals null and this is
            // skipped.
            if (moduleEntityCode?.Code != code)
            {
                if (moduleEntityCode == null)
                {
                    moduleEntityCode = new CodeEntityView 
                    { 
                        Version = 1, 
                        EntityId = id, 
                        EntityType = EntityType, 
                        CodeType = CodeType.Main 
                    };
                }
                else
                {
                    // An existing record is deleted and added again rather than changed in place.
                    _codeEntityService.Delete(moduleEntityCode.Id);
                }

                moduleEntityCode.Code = code;
                // Id is cleared in both branches, so the record passed to AddOrUpdate carries no
                // id, not even the one just deleted.
                moduleEntityCode.Id = null;
                _codeEntityService.AddOrUpdate(_codeEntityService.Transform(moduleEntityCode));
            }

            // Location codes are rebuilt even when the module code was unchanged. The whole array
            // is passed so that each location's offset can be computed from the locations before
            // it.
            stockLocationViews = _stockLocationService.GetEntitiesViews(deviceId).Where(x => x.StorageModuleId == id).ToArray();

            foreach (var stockLocationView in stockLocationViews)
            {
                ReplaceStockLocationCodes(
                        stockLocationView,
                        GetAllPositionCodes(stockLocationView, stockLocationViews, code),
                        deviceId,
                        storageModuleView.Name);
            }

            // DataMatrixCode is the requested code as given; it is not read back from storage.
            return new LantarioStorageModuleView
            {
                Id = storageModuleView.Id,
                StorageDeviceId = storageModuleView.StorageDeviceId,
                Name = storageModuleView.Name,
                Address = storageModuleView.Address,
                Order = storageModuleView.Order,
                DataMatrixCode = code,
            };
        }

        /// <inheritdoc/>
        public IQueryable<LantarioStorageModuleView> GetLantarioViews(string deviceId)
        {
            // Main module codes are fetched once and materialized for the join below.
            var codes = _codeEntityService.GetEntitiesViews(deviceId)
                .Where(x => x.EntityType == EntityType && x.CodeType == CodeType.Main).ToArray();

            // Modules are materialized and joined to all storage devices, keeping those whose
            // device matches deviceId. They are then left-joined to codes, so a module without a
            // code gets a null DataMatrixCode and one with several main codes yields one row per
            // code. All of this runs in memory; AsQueryable only wraps the result.
            return _storageModuleService.GetEntitiesViews(deviceId).ToArray()
                .Join(_storageDeviceRepository.Get(), storageModule => storageModule.StorageDeviceId, sd => sd.Id, (storageModule, sd) => new { storageModule, sd })
                .Where(a => a.sd.DeviceId == deviceId)
                .GroupJoin(
                    codes,
                    a => a.storageModule.Id,
                    code => code.EntityId,
                    (a, storageModuleCodes) => new { a, storageModuleCodes })
                .SelectMany(a => a.storageModuleCodes.DefaultIfEmpty(), (a, code) => new LantarioStorageModuleView
                {
                    Id = a.a.storageModule.Id,
                    StorageDeviceId = a.a.storageModule.StorageDeviceId,
                    Name = a.a.storageModule.Name,
                    Address = a.a.storageModule.Address,
                    Order = a.a.storageModule.Order,
                    DataMatrixCode = code?.Code
                })
                .AsQueryable();
        }

        /// <summary>
        /// Locations are ordered by Z, and their X dimensions divided by 10 are summed as a running
        /// width. The current location gets the even numbers up to 100 that lie above the rounded
        /// start width and at or below the rounded end width. For example, widths 40 and 60 give 2
        /// and 4 to the first location and 6, 8 and 10 to the second. Each number becomes "APN", at
        /// least two digits, the separator and the shelve code.
        /// </summary>
        private IReadOnlyCollection<string> GetAllPositionCodes(
            StockLocationView currentLocation,
            IReadOnlyCollection<StockLocationView> locations,
            string storageModuleCode)
        {
            if (!string.IsNullOrEmpty(storageModuleCode))
            {
                // The shelve code is the text before the first "¦" with every "AGN" removed; a
                // code without the separator is used whole.
                string shelveCode = storageModuleCode.Split(new string[] { "¦" }, StringSplitOptions.None)[0].Replace("AGN", string.Empty);
                double totalWidth = 0.0;
                foreach (var location in locations.OrderBy(x => x.Z))
                {
                    // Locations are matched with ==, and if the current one is not in the list the
                    // result is empty.
                    if (currentLocation == location)
                    {
                        // The range caps numbers at 100, so width beyond that yields no more
                        // codes.
                        return Enumerable.Range(1, 100)
                            .Where(x => x % 2 == 0)
                            .SkipWhile(x => x <= Math.Round(totalWidth, 0))
                            .TakeWhile(x => x <= Math.Round(totalWidth + currentLocation.Dimension.X.Value / 10d, 0))
                            .Select(x => "APN" + x.ToString().PadLeft(2, '0') + "¦" + shelveCode).ToArray();
                    }
                    totalWidth += (double)location.Dimension.X.Value / 10;
                }
            }
            // A null or empty module code also lands here with no codes.
            return new string[0];
        }

        /// <summary>
        /// Deletes every main code held by the location; it is used on the locations of a module
        /// whose code was taken away.
        /// </summary>
        private void RemoveStockLocationCodes(StockLocationView location, string deviceId)
        {
            foreach( var id in _codeEntityService.GetEntitiesViews(deviceId)
                .Where(x => x.EntityType == LocationEntityType 
                        && x.CodeType == CodeType.Main 
                        && x.EntityId == location.Id)
                .Select(x => x.Id)
                .ToArray())
            {
                _codeEntityService.Delete(id);
            }
        }

        /// <summary>
        /// When any codes are given, the location's current main codes are deleted first. Each new
        /// code is then taken from whatever location holds it and added for this one. With no codes
        /// the location keeps its existing codes and nothing is logged.
        /// </summary>
        private void ReplaceStockLocationCodes(StockLocationView location, IEnumerable<string> codes, string deviceId, string moduleName)
        {
            var addedCodeEntityViews = new List<CodeEntityView>();
            var addedCodeEntities = new List<DailyUseCodeEntity>();
            var removedCodeEntityViews = new List<CodeEntityView>();

            if (codes.Any())
            {
                var staleCodeEntityViews = _codeEntityService.GetEntitiesViews(deviceId)
                    .Where(x => x.EntityType == LocationEntityType
                            && x.CodeType == CodeType.Main
                            && x.EntityId == location.Id)
                    .ToArray();

                removedCodeEntityViews.AddRange(staleCodeEntityViews);
                foreach (var staleCodeEntityView in staleCodeEntityViews)
                {
                    _codeEntityService.Delete(staleCodeEntityView.Id);
                }
            }

            foreach (var code in codes)
            {
                // This keeps each position code on one location per device: any other location
                // holding it loses it before it is added here.
                var codeEntityViews = _codeEntityService.GetEntitiesViews(deviceId)
                    .Where(x => x.EntityType == LocationEntityType && x.Code == code && x.CodeType == CodeType.Main).ToArray();

                if (codeEntityViews != null && codeEntityViews.Length > 0)
                {
                    removedCodeEntityViews.AddRange(codeEntityViews);
                    foreach (var codeEntityView in codeEntityViews)
                    {
                        _codeEntityService.Delete(codeEntityView.Id);
                    }
                }

                var newCode = new DailyUseCodeEntity
                {
                    EntityId = location.Id,
                    EntityType = LocationEntityType,
                    CodeType = CodeType.Main,
                    Code = code
                };
                _codeEntityService.Add(newCode);
                addedCodeEntities.Add(newCode);
            }

            // The event is written only when something changed. The removed list holds both this
            // location's previous codes and codes taken from other locations.
            if (addedCodeEntities.Any() 
                || addedCodeEntityViews.Any() 
                || removedCodeEntityViews.Any())
            {
                StockEventSource.DailyUseInstanceLog.ConfigurationServiceUpdatedCodesForLocation(
                    moduleName,
                    location,
                    addedCodeEntities.ToArray(),
                    removedCodeEntityViews.ToArray(),
                    addedCodeEntityViews.ToArray());
            }
        }
    }
}

/*
 * Validates device administration actions (undelete, lock confirmation, error report generation)
 * and builds the detailed report that explains why devices cannot be deleted. Each validator
 * returns Critical with an error key on the first failed check, or Ok. The undelete path then runs
 * the general Validate with the AdministrationActions operation. CreateErrorReport expects ids
 * that ValidateBeforeCreateReport has already accepted, because it reads each device's Name
 * without a null check. It builds one page per id from four sources: location assignments, open
 * purchase orders, service lists and transfer lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.AccessControl.Client;
using Eldatix.TorvaNia.Domain.Model.ErrorReport;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.MasterData.Client;
using Eldatix.TorvaNia.MasterData.Client.Proxies;
using Eldatix.TorvaNia.Purchase.Client;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Services.Administration.ErrorReporting;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Validation;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Resources;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Stock.Contracts.Validation;
using Eldatix.TorvaNia.Stock.Services.Validation;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Stock.Services.Helpers;
using Eldatix.TorvaNia.Settings.Services;

namespace Eldatix.TorvaNia.Stock.Services.Administration.Validation
{
    public class AdministrationDeviceValidationService : DeviceValidationService, IAdministrationDeviceValidationService, IErrorReportService, IAdministrationDeviceUndeleteValidationService
    {
        private readonly IItemLocationAssignmentRepository _itemLocationAssignmentRepository;
        private readonly IMasterDataClient _masterDataClient;
        /// <summary>
        /// Holds the same StockEventSource that is passed to the base constructor, so undelete
        /// failures can be logged with the customer id.
        /// </summary>
        private StockEventSource _stockLog;


        public AdministrationDeviceValidationService(IDeviceRepository devices, IStockRepository stockRepository,
            IStorageDeviceRepository storageDeviceRepository, IStorageDeviceValidationService storageDeviceValidationService,
            IInventoryRepository inventoryRepository, IServiceListRepository serviceListRepository,
            ITransferListRepository transferListRepository, IGeneralSettingsService generalSettingService,
            IItemLocationAssignmentRepository itemLocationAssignmentRepository,
            ICostAllocationSetRepository costAllocationSetRepository,
            IAccessControlClientFactory accessControlClientFactory,
            IPurchaseClientFactory purchaseClientFactory,
            IMasterDataClientFactory masterDataClientFactory, StockEventSource log)
            : base(devices, stockRepository, storageDeviceRepository, storageDeviceValidationService, costAllocationSetRepository,
                inventoryRepository, serviceListRepository, transferListRepository, generalSettingService, accessControlClientFactory,
                purchaseClientFactory, log)
        {
            _stockLog = log;
            _itemLocationAssignmentRepository = itemLocationAssignmentRepository;
            // The master data client is created once per service instance and reused by every
            // CreateErrorReport call.
            _masterDataClient = masterDataClientFactory.Create();
        }

        /// <summary>
        /// Only an existing device that is currently marked deleted may be undeleted; id is used
        /// just for logging, since the device may be null.
        /// </summary>
        public EntityValidationResult ValidateBeforeUndelete(Device device, string id)
        {
            if (device == null)
            {
                Log.CannotModifyNonExistentEntity(id, Domain.Model.EventSource.Operation.AdministrationActions);
                return Critical("NotFound");
            }

            if (!device.IsDeleted)
            {
                _stockLog.CannotUndeleteEntity(Thread.CurrentPrincipal.GetCustomerId(), Domain.Model.EventSource.Operation.AdministrationActions.ToString(), "Device", id);
                return Critical("InvalidId");
            }

            // Once the deleted-state checks pass, the device still has to satisfy the normal
            // validation for administration actions.
            return Validate(device, Domain.Model.EventSource.Operation.AdministrationActions);
        }

        public EntityValidationResult ValidateBeforeLockConfirmation(string deviceId)
        {
            var entity = Repository.Get(deviceId);
            // A device record without DeviceInformation counts as not found, the same as a missing
            // record.
            if (entity == null || entity.DeviceInformation == null)
            {
                Log.CannotModifyNonExistentEntity(deviceId, Domain.Model.EventSource.Operation.ApproveLockRequest);
                return Critical("NotFound");
            }

            return Ok();
        }

        public Report CreateErrorReport(string[] ids)
        {
            // Loads every vendor once per report, blocking on the async call, and maps Id to
            // VendorId for the purchase order and service list sections; ToDictionary throws if
            // two vendors share an Id.
            var vendors = _masterDataClient.GetVendorsAsync().Result.ToDictionary(x => x.Id, y => y.VendorId);
            // Runs before ErrorReportResources is read below, so the report name is looked up
            // under the culture this helper sets.
            CultureInfoHelper.SetCultureInfo();
            // A new GUID with an .xlsx suffix gives each generated report a distinct id.
            var reportId = $"{Guid.NewGuid()}.xlsx";

            return new Report()
            {
                Id = reportId,
                Name = ErrorReportResources.UnableToDeleteDevicesDetailedReport,
                Pages = ids.Select(id =>
                {
                    // Assumes the device exists; a missing id makes item null and the Name access
                    // below throws.
                    var item = Repository.Get(id);
                    return new ReportPage()
                    {
                        Id = id,
                        Name = item.Name,
                        Sections = new List<ReportSection>
                        {
                            _itemLocationAssignmentRepository.Get().Where(x => x.Location.StorageDevice.DeviceId == id).CreateReportSection(),
                            _purchaseClient.GetOpenedOrdersForDeviceAsync(id).Result.CreateReportSection(vendors),
                            ServiceListRepository.Get().Where(x => x.DeviceId == id).CreateReportSection(vendors),
                            TransferListRepository.Get().Where(x => x.DeviceId == id).CreateReportSection()
                        }
                    };
                }).ToArray()
            };
        }

        public EntityValidationResult ValidateBeforeCreateReport(string[] ids)
        {
            // A null array fails, but an empty array passes because All returns true on no
            // elements; for ids ["a","b"] with "b" missing, All stops at "b" and the result is
            // Critical.
            if (ids == null || !ids.All(DeviceExists))
            {
                StockLog.CannotGenerateReportForNonExistentDevice();
                return Critical("CannotGenerateReportForNonExistentDevice");
            }

            return Ok();
        }

        private bool DeviceExists(string id)
        {
            return Repository.Get(id) != null;
        }
    }
}

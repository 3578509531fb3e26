/*
 * Adapts devices for import and export on top of the generic storage wrapper. On import,
 * SetupInstance builds the device and resolves the stock name to a stock id. When the set column
 * was imported, it also resolves the set external id to a set id and decides whether the stock's
 * set is overridden. On export, MapEntity does the reverse: it fills the stock name and set
 * external id, and writes the marker "Stock default" when the device uses its stock's set.
 * ShouldOverrideStockCASet reads that same marker back on import. Query includes Stock because
 * MapEntity reads Stock.Name.
 */
using System.Data.Entity;
using System.Linq;

using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.ImportExport.Contracts;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Contracts.Validation.Import;

namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
	public sealed class ImportExportDeviceService :
		DataTransferStorageServiceWrapper<Device, ImportExportDevice>,
		IImportExportDeviceService
	{
		private readonly IStockService _stockService;
		private readonly IAccessControlUserIdStore _accessControlUserIdStore;
		private readonly ICostAllocationSetIdStore _caSetIdStore;

		public ImportExportDeviceService(IDeviceService service, IStockService stockService, IAccessControlUserIdStore accessControlUserIdStore, ICostAllocationSetIdStore caSetIdStore, ObjectCopier objectCopier) : base(service, objectCopier)
		{
			_stockService = stockService;
			_accessControlUserIdStore = accessControlUserIdStore;
			_caSetIdStore = caSetIdStore;

			// Fills the user id store once, when the service is built, before any instance is set
			// up or mapped.
			_accessControlUserIdStore.FillIfRequired();
		}

		public override ImportExportDevice SetupInstance(IImportedInstance importedInstance)
		{
			var importedProperties = EntityConfigurationHelper.GetImportedProperties(importedInstance);

			var instance = Setup(
				(ImportExportDevice)importedInstance.Instance,
				importedProperties,
				queryable => queryable.Include(x => x.DeviceSettings).Include(x => x.DeviceInformation));

			if (!string.IsNullOrEmpty(instance.StockName))
			{
				// SingleOrDefault gives a null id when no stock has the name, and it throws if
				// more than one stock shares it.
				instance.StockId = _stockService.Get().SingleOrDefault(x => x.Name == instance.StockName)?.Id;
			}

			// The set and the override flag are touched only when that column was imported.
			// Otherwise the values from Setup stay as they are.
			if (importedProperties.Contains(nameof(ImportExportDevice.CostAllocationSetExternalId)))
			{
				instance.CostAllocationSetId = _caSetIdStore.GetSetId(instance.CostAllocationSetExternalId);
				instance.OverrideStockCostAllocationSet = ShouldOverrideStockCASet(instance);
			}

			return instance;
		}

		protected override ImportExportDevice MapEntity(Device entity)
		{
			var dto = base.MapEntity(entity);

			dto.StockName = entity.Stock.Name;

			// A contact person or administrator value that contains a backslash is cleared on
			// export, and any other value is kept.
			dto.ContactPerson = string.IsNullOrEmpty(dto.ContactPerson) || !dto.ContactPerson.Contains("\\") ?
				dto.ContactPerson : null;

			dto.DeviceAdministrator = string.IsNullOrEmpty(dto.DeviceAdministrator) || !dto.DeviceAdministrator.Contains("\\") ?
				dto.DeviceAdministrator : null;

			dto.CostAllocationSetExternalId = _caSetIdStore.GetSetExternalId(dto.CostAllocationSetId);

			if (!dto.OverrideStockCostAllocationSet)
			{
				// This marker replaces the resolved external id. ShouldOverrideStockCASet
				// recognises it on re-import, so the device again follows its stock's set.
				dto.CostAllocationSetExternalId = "Stock default";
			}

			return dto;
		}

		protected override IQueryable<Device> Query(IQueryable<Device> queryable)
		{
			return base.Query(queryable).Include(x => x.Stock);
		}

		private bool ShouldOverrideStockCASet(ImportExportDevice instance)
		{
			// The match ignores case and surrounding spaces, so " STOCK DEFAULT " also counts as
			// no override. A null external id counts as an override.
			return instance.CostAllocationSetExternalId?.Trim().ToLower() != "Stock default".ToLower();
		}
	}
}

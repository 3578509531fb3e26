/*
 * Validates stocks and builds a multi-page report for a set of stock ids. It adds two checks to
 * the shared stock validation before an add or update. ValidateBeforeCreateReport must pass before
 * CreateErrorReport is called, because the report reads each stock's name without a null check.
 * The report loads vendors from the master data client and open orders from the purchase client,
 * waiting on both synchronously, and gets transfer lists, service lists and satellite stocks from
 * the repositories.
 */
namespace Eldatix.TorvaNia.Stock.Services.Administration.Validation
{
	using System.Collections.Generic;
	using System.Linq;
	using Eldatix.TorvaNia.Domain.Model.ErrorReport;
	using Eldatix.TorvaNia.Domain.Model.EventSource;
	using Eldatix.TorvaNia.Domain.Model.Validation;
	using Eldatix.TorvaNia.Domain.Services.Extensions;
	using Eldatix.TorvaNia.Domain.Services.Validation;
	using Eldatix.TorvaNia.MasterData.Client;
	using Eldatix.TorvaNia.MasterData.Client.Proxies;
	using Eldatix.TorvaNia.Purchase.Client;
	using Eldatix.TorvaNia.Settings.Contracts;
	using Eldatix.TorvaNia.Stock.Administration;
	using Eldatix.TorvaNia.Stock.Contracts.Administration.Validation;
	using Eldatix.TorvaNia.Stock.Crosscutting;
	using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
	using Eldatix.TorvaNia.Stock.Services.Administration.ErrorReporting;
	using Eldatix.TorvaNia.Stock.Services.Helpers;
	using Eldatix.TorvaNia.Stock.Services.Validation;
	using Resources = Eldatix.TorvaNia.Stock.Resources.ErrorReportResources;

	public class AdministrationStockValidationService : StockValidationService, IAdministrationStockValidationService
	{
		private IGeneralSettingsService _generalSettings;
		private readonly IMasterDataClient _masterDataClient;

		public AdministrationStockValidationService(IStockRepository stocks, 
			IMasterDataClientFactory masterDataClientFactory,
			IPurchaseClientFactory purchaseClientFactory,
			IServiceListRepository serviceListRepository, 
			ITransferListRepository transferListRepository, 
			ICostAllocationSetRepository costAllocationSetRepository, 
			ICustomFieldRepository customFieldRepository,
			ICustomFieldListItemRepository customFieldListItemRepository,
			IGeneralSettingsService generalSettings,
			StockEventSource log) : 
			base(stocks, purchaseClientFactory, serviceListRepository, transferListRepository, costAllocationSetRepository, customFieldRepository, customFieldListItemRepository,  log)
		{
			_generalSettings = generalSettings;
			this._masterDataClient = masterDataClientFactory.Create();
		}

		public Report CreateErrorReport(string[] ids)
		{
            // The call blocks on the async client. The map from Id to VendorId is built once and
            // passed to the order and service-list sections. Duplicate Ids would make ToDictionary
            // throw.
            var vendors = _masterDataClient.GetVendorsAsync().Result.ToDictionary(x => x.Id, y => y.VendorId);

			// This runs before the report's resource strings are read.
			CultureInfoHelper.SetCultureInfo();
			var fileName = $"{System.Guid.NewGuid()}.xlsx";
			
			return new Report
			{
				Id = fileName,
				Name = Resources.UnableToDeleteStockDetailedReport,
				Pages = ids.Select(id =>
				{
					var stock = Repository.Get(id);
					return new ReportPage
					{
						Id = id,
						Name = stock.Name,
						Sections = new List<ReportSection>
						{
							stock.Devices.CreateReportSection(),
							this.PurchaseClient.GetOpenedOrdersForStockAsync(id).Result.CreateReportSection(vendors),
							this.GetTransferListsForStock(id).CreateReportSection(),
							this.GetServiceListsForStock(id).CreateReportSection(vendors),
							this.GetSateliteStocksForCentralStock(id).CreateReportSection(true)
						}
					};
				}).ToArray()
			};
		}

		/// <summary>
		/// Matches transfer lists where the stock is on either side, as central or as satellite.
		/// The query is not run until the report section enumerates it.
		/// </summary>
		private IEnumerable<TransferList> GetTransferListsForStock(string id)
		{
			return TransferListRepository.Get()
				.Where(x => x.CentralStockId == id || x.SatelliteStockId == id)
                .AsEnumerable();
		}

		private IEnumerable<ServiceList> GetServiceListsForStock(string id)
		{
			return ServiceListRepository.Get().Where(x => x.StockId == id)
				.AsEnumerable();
		}

		private IEnumerable<Stock> GetSateliteStocksForCentralStock(string id)
		{
			return Repository.Get()
				.Where(x => x.CentralId == id)
                .AsEnumerable();
		}

		public EntityValidationResult ValidateBeforeCreateReport(string[] ids)
		{
			// A null array fails, but an empty array passes and gives a report with no pages. Each
			// id costs one repository lookup.
			if (ids == null || !ids.All(id => Repository.Get(id) != null))
			{
				StockLog.CannotGenerateReportForNonExistentStock();
				return EntityValidationServiceBase.Critical("CannotGenerateReportForNonExistentStock");
			}
			return Ok();
		}
		
		protected override EntityValidationResult OnValidateBeforeAddOrUpdate(Stock entity, Operation operation)
		{
			// When transfers are not enabled (false or unset), only Normal stocks may be added or
			// updated.
			if(_generalSettings.GetGeneralSettingGroup().CustomerSettings.EnableTransfers != true && entity.Type != Lookups.StockType.Normal) {
				StockLog.UnsupportedPropertyValueForCurrentInstallationType(operation, entity.Type, nameof(Stock.Type), entity);
				return EntityValidationServiceBase.Critical("OnlyNormalStocksAreSupportedByCurrentInstallationType");
			}
			// An empty or null country code is allowed. Any other code must be a key in
			// Countries.All.
			if (!string.IsNullOrEmpty(entity.CountryCode) && !Countries.All.ContainsKey(entity.CountryCode)) {
				StockLog.CountryCodeDoesNotExist(entity, operation);
				return EntityValidationServiceBase.Critical("CountryCodeDoesNotExist");
			}
			
			// The shared stock validation runs only after both checks above pass.
			return base.OnValidateBeforeAddOrUpdate(entity, operation);
		}
	}
}

/*
 * Adds an import-specific check before the inherited stock validation. Before an add or an update,
 * a non-empty cost allocation set external id must match the ExternalId of an existing set. When
 * it does not, the miss is logged with the operation name, and a critical "CASetNotExist" result
 * is returned without running the base checks. Because the methods hide rather than override the
 * base ones, calls made through a StockValidationService reference skip this check.
 */
using System.Linq;

using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Purchase.Client;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Validation.ImportExport;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Services.Validation;

namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
    public class ImportExportStockValidationService : StockValidationService, IImportExportStockValidationService
    {
        private readonly ICustomFieldRepository _customFieldRepository;

        public ImportExportStockValidationService(IStockRepository stocks, IPurchaseClientFactory purchaseClientFactory, IServiceListRepository serviceListRepository,
            ITransferListRepository transferListRepository, ICostAllocationSetRepository costAllocationSetRepository, ICustomFieldRepository customFieldRepository,
            ICustomFieldListItemRepository customFieldListItemRepository, StockEventSource log)
            : base(stocks, purchaseClientFactory, serviceListRepository, transferListRepository, costAllocationSetRepository, customFieldRepository, customFieldListItemRepository, log)
        {
            _customFieldRepository = customFieldRepository;
        }

        /// <summary>
        /// Add reports Operation.Original; here the operation only changes the logged text.
        /// </summary>
        public new EntityValidationResult ValidateBeforeAdd(ImportExportStock entity)
        {
            var result = Validate(entity, Operation.Original);
            // A critical result stops before base validation, so only this error is reported.
            if (result.IsCritical) return result;

            return base.ValidateBeforeAdd(entity);
        }

        public new EntityValidationResult ValidateBeforeUpdate(string id, ImportExportStock entity)
        {
            var result = Validate(entity, Operation.Patch);
            if (result.IsCritical) return result;

            return base.ValidateBeforeUpdate(id, entity);
        }

        private EntityValidationResult Validate(ImportExportStock entity, Operation operation)
        {
            // An empty or null external id skips the check, since there is nothing to resolve.
            if (!string.IsNullOrEmpty(entity.CostAllocationSetExternalId))
            {
                // _caSetRepository is inherited from StockValidationService, and the query asks
                // only whether any set carries the external id.
                if (!_caSetRepository.Get().Any(x => x.ExternalId == entity.CostAllocationSetExternalId))
                {
                    StockLog.CASetNotExist(operation.ToString(), entity.CostAllocationSetExternalId);
                    return Critical("CASetNotExist");
                }
            }
            // Ok lets the caller go on to the base validation.
            return Ok();
        }
    }
}

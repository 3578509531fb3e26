/*
 * Validates access to item action lists, allowing transfer list views to be read only when the
 * stored settings allow stock-to-stock transfers.
 */
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.EventSource;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse.Validation
{
    public class ItemActionListValidationService : EntityValidationService<ItemActionList>, IItemActionListValidationService
    {
        private readonly IReadOnlySettingsService _settingsService;

        public ItemActionListValidationService(IItemActionListRepository repository, IReadOnlySettingsService settingsServcie, IEventSource log)
            : base(repository, log)
        {
            this._settingsService = settingsServcie;
        }

        public EntityValidationResult ValidateBeforeGetTransferListViews()
        {
            // Single() throws unless exactly one settings row exists. Any value other than false
            // lets the call through.
            if (this._settingsService.Get().Single().IsTransferAllowed == false)
            {
                return Critical("StockToStockTransfersAreDisabledByCurrentInstallationType");
            }
            return Ok();
        }
    }
}

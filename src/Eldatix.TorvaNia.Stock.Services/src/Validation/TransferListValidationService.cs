/*
 * Validates transfer lists by refusing reads, adds, updates and deletes while the EnableTransfers
 * customer setting is off or unset, and otherwise deferring to the base rules. The setting is
 * queried from the general settings service on each validation call.
 */
namespace Eldatix.TorvaNia.Stock.Services.Validation
{
    using Eldatix.TorvaNia.Domain.Model.EventSource;
    using Eldatix.TorvaNia.Domain.Model.Validation;
    using Eldatix.TorvaNia.Domain.Services.Validation;
    using Eldatix.TorvaNia.Settings.Contracts;
    using Eldatix.TorvaNia.Stock.Contracts.Validation;
    using Eldatix.TorvaNia.Stock.Crosscutting;
    using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
    using Eldatix.TorvaNia.Stock.Lookups;

    public class TransferListValidationService : StockEntityValidationService<TransferList>,
        ITransferListValidationService
    {
        private readonly IGeneralSettingsService _generalSettingsService;
        private readonly ITransferListItemValidationService _transferListItemValidationService;

        public TransferListValidationService(
            ITransferListRepository repository,
            ITransferListItemValidationService transferListItemValidationService,
            IGeneralSettingsService generalSettings,
            StockEventSource log)
            : base(repository, log)
        {
            _transferListItemValidationService = transferListItemValidationService;
            _generalSettingsService = generalSettings;
        }

        /// <summary>
        /// A disabled setting blocks reads. GetValueOrDefault treats a null setting as disabled.
        /// </summary>
        protected override EntityValidationResult OnValidateBeforeGet(string id)
        {
            var generalSettingGroup = _generalSettingsService.GetGeneralSettingGroup();
            if (!generalSettingGroup.CustomerSettings.EnableTransfers.GetValueOrDefault())
            {
                StockLog.EntityDisabledForCurrentInstallationType(Operation.Change.ToString(), "TransferList");
                return Critical("StockToStockTransfersAreDisabledByCurrentInstallationType");
            }

            return base.OnValidateBeforeGet(id);
        }

        /// <summary>
        /// Adds and updates share this gate. Unlike the other gates, it logs the actual operation
        /// and entity.
        /// </summary>
        protected override EntityValidationResult OnValidateBeforeAddOrUpdate(TransferList entity, Operation operation)
        {
            var generalSettingGroup = _generalSettingsService.GetGeneralSettingGroup();
            if (!generalSettingGroup.CustomerSettings.EnableTransfers.GetValueOrDefault())
            {
                StockLog.EntityDisabledForCurrentInstallationType(operation, entity);
                return Critical("StockToStockTransfersAreDisabledByCurrentInstallationType");
            }

            return base.OnValidateBeforeAddOrUpdate(entity, operation);
        }

        /// <summary>
        /// A delete blocked by the gate is logged as Remove with the entity name TransferList.
        /// </summary>
        protected override EntityValidationResult OnValidateBeforeDelete(string id)
        {
            var generalSettingGroup = _generalSettingsService.GetGeneralSettingGroup();
            if (!generalSettingGroup.CustomerSettings.EnableTransfers.GetValueOrDefault())
            {
                StockLog.EntityDisabledForCurrentInstallationType(Operation.Remove.ToString(), "TransferList");
                return Critical("StockToStockTransfersAreDisabledByCurrentInstallationType");
            }

            return base.OnValidateBeforeDelete(id);
        }
    }
}

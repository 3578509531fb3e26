/*
 * Checks the current customer's general settings before a stock optimization simulation may start.
 * ValidateBeforeStart runs a private settings check that needs the feature flag switched on and
 * the simulation endpoint to be a valid HTTP URL. The first failure is logged with the customer id
 * from the thread principal and returned as a critical result. Asking for a simulation result is
 * not gated and always returns Ok.
 */
using System.Threading;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Infrastructure.Url;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Validation;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Services.Administration.Validation
{
    public class StockOptimizationSimulationValidationService : EntityValidationServiceBase, IStockOptimizationSimulationValidationService
    {
        private readonly StockEventSource _log;
        private readonly IGeneralSettingsService _generalSettingsService;
        private readonly IItemDeviceAssignmentRepository _deviceAssignmentRepository;

        public StockOptimizationSimulationValidationService(IGeneralSettingsService generalSettingsService,
            IItemDeviceAssignmentRepository deviceAssignmentRepository,
            StockEventSource log)
        {
            _generalSettingsService = generalSettingsService;
            _deviceAssignmentRepository = deviceAssignmentRepository;
            _log = log;
        }
        /// <summary>
        /// Only a critical result from the settings check is passed back; any other outcome is
        /// replaced by a fresh Ok.
        /// </summary>
        public EntityValidationResult ValidateBeforeStart(string assignmentId)
        {
            var customerSettingsValidationResult = ValidateCustomerSettings();
            if (customerSettingsValidationResult.IsCritical)
            {
                return customerSettingsValidationResult;
            }

            return Ok();
        }

        public EntityValidationResult ValidateBeforeGetResult()
        {
            return Ok();
        }

        private EntityValidationResult ValidateCustomerSettings()
        {
            CustomerSettingsGroup settings = _generalSettingsService.GetGeneralSettingGroup().CustomerSettings;
            // Only an explicit true passes. The failure code is the log method's name taken
            // through nameof, so renaming that method changes the code callers receive.
            if (settings.AllowStockOptimization != true)
            {
                _log.StockOptimizationDisabledForCustomer(Thread.CurrentPrincipal.GetCustomerId(), nameof(ValidateBeforeStart));
                return Critical(nameof(_log.StockOptimizationDisabledForCustomer));
            }

            // The flag is checked first, so a customer with the feature off is never reported for
            // a bad simulation URL.
            if (!UrlHelper.IsHttpUrlValid(settings.StockOptimizationSimulationUri))
            {
                _log.StockOptimizationUrlIsNotValid(Thread.CurrentPrincipal.GetCustomerId(),
                    nameof(ValidateBeforeStart),
                    settings.StockOptimizationSimulationUri);
                return Critical("StockOptimizationInvalidSimulationUrl");
            }

            return Ok();
        }
    }
}

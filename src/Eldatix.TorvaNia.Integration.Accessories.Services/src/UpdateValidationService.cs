/*
 * Checks before an update that the caller's access token grants the shop floor privilege to update
 * the application, and returns a critical validation result when it does not.
 */
using System.Threading;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Integration.Accessories.Contracts.Services;
using Eldatix.TorvaNia.Stock.DailyUse.Client;
using Eldatix.TorvaNia.Integration.Accessories.Crosscutting;
using Eldatix.TorvaNia.Security;

namespace Eldatix.TorvaNia.Integration.Accessories.Services
{
    internal sealed class UpdateValidationService : EntityValidationServiceBase, IUpdateValidationService
    {
        private readonly IStockDailyUseClientFactory _stockDailyUseClientFactory;

        public UpdateValidationService(IStockDailyUseClientFactory stockDailyUseClientFactory)
        {
            _stockDailyUseClientFactory = stockDailyUseClientFactory;
        }

        /// <summary>
        /// Creates a daily-use client for the given token on every call. A missing privilege is
        /// logged with the current thread's customer and user and yields a critical result keyed
        /// NoPermissionToUpdateApplication; otherwise the result is Ok.
        /// </summary>
        public async Task<EntityValidationResult> ValidateBeforeUpdateAsync(string accessToken, CancellationToken cancellationToken)
        {
            var shopFloorPrivileges = await _stockDailyUseClientFactory.Create(accessToken: accessToken).GetShopFloorPrivilegesAsync(cancellationToken).ConfigureAwait(false);
            if (!shopFloorPrivileges.CanUpdateSfiApplication)
            {
                AccessoriesIntegrationEventSource.Log.UserDoesNotHavePermissionToUpdateApplication(Thread.CurrentPrincipal.GetCustomerId(), Thread.CurrentPrincipal.GetUserName());
                return Critical("NoPermissionToUpdateApplication");
            }
            return Ok();
        }
    }
}

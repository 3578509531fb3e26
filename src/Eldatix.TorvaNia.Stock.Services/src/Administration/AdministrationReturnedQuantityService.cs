/*
 * Handles returned-quantity records synced from daily use. Each incoming record is taken as a new
 * entity as it arrives, none is matched to a stored one, and none is ever updated.
 */
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;

namespace Eldatix.TorvaNia.Stock.Services.Administration
{
        public sealed class AdministrationReturnedQuantityService : AdministrationStockEntityService<ReturnedQuantity, ReturnedQuantity>, IAdministrationReturnedQuantityService
        {

            public AdministrationReturnedQuantityService(IReturnedQuantityRepository repository, ObjectCopier copier)
                : base(repository, copier)
            {
            }

            /// <summary>
            /// Returning null means no incoming record counts as already stored.
            /// </summary>
            public override ReturnedQuantity GetExistingFromDailyUseEntity(ReturnedQuantity dailyUseEntity)
            {
                return null;

            }

            /// <summary>
            /// The incoming instance itself is used, and properties is ignored.
            /// </summary>
            public override ReturnedQuantity CreateNewFromDailyUseEntity(ReturnedQuantity dailyUseEntity, string[] properties)
            {
                return dailyUseEntity;
            }

            public override bool ShouldUpdateExistingFromDailyUseEntity(ReturnedQuantity entity, ReturnedQuantity dailyUseEntity)
            {
                return false;
            }
        }
}

/*
 * Contract for recording daily-use returns against earlier picks, persisted as ReturnedQuantity
 * entities.
 */
using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.DailyUse.Lookups;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services
{
    public interface IReturnService : IEntityService<ReturnedQuantity>
    {
        void Add(Return entity);
        /// <summary>
        /// Yields one Return per source pick; flowType selects the service calibration path.
        /// </summary>
        IEnumerable<Return> Add(Return entity, SerializedItemInstanceView[] serializedItemInstances, string deviceId, string transactionId, OperationFlowType flowType);
    }
}

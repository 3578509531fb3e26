/*
 * Contract for returns, extending the entity service for ReturnedQuantity with three Add forms.
 */
using Eldatix.TorvaNia.Domain.Services;
using System.Collections.Generic;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.DailyUse.Lookups;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services
{
    public interface IReturnService : IEntityService<ReturnedQuantity>
    {
        /// <summary>
        /// The only Add that takes no device or transaction and returns nothing.
        /// </summary>
        void Add(Return item);

        /// <summary>
        /// The full form, which takes serialized instances, device, transaction and an explicit
        /// OperationFlowType.
        /// </summary>
        IEnumerable<Return> Add(Return @return, SerializedItemInstanceView[] serializedItemInstances, string deviceId, string transactionId, OperationFlowType operationFlowType);

        /// <summary>
        /// The same with the default flow type.
        /// </summary>
        IEnumerable<Return> Add(Return @return, SerializedItemInstanceView[] serializedItemInstances, string deviceId, string transactionId = null);
    }
}

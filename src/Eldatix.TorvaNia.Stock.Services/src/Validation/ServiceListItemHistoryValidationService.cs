/*
 * Validates service list item history entries without adding rules of its own, so every check
 * comes from the stock entity base class.
 */
using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.Contracts.Validation;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Services.Validation
{
    public class ServiceListItemHistoryValidationService : StockEntityValidationService<ServiceListItemHistory>, IServiceListItemHistoryValidationService
    {
        public ServiceListItemHistoryValidationService(IServiceListItemHistoryRepository repository, StockEventSource log)
            : base(repository, log)
        {
        }

        /// <summary>
        /// These explicit interface implementations route batch add, update and delete validation
        /// on the interface to the base class methods. The per-entity results are returned
        /// unchanged.
        /// </summary>
        IDictionary<ServiceListItemHistory, EntityValidationResult> IManyEntitiesValidationService<ServiceListItemHistory>.ValidateBeforeAddMany(IReadOnlyCollection<ServiceListItemHistory> entities)
        {
            return base.ValidateBeforeAddMany(entities);
        }

        IDictionary<ServiceListItemHistory, EntityValidationResult> IManyEntitiesValidationService<ServiceListItemHistory>.ValidateBeforeUpdateMany(IReadOnlyCollection<ServiceListItemHistory> entities)
        {
            return base.ValidateBeforeUpdateMany(entities);
        }

        IDictionary<ServiceListItemHistory, EntityValidationResult> IManyEntitiesValidationService<ServiceListItemHistory>.ValidateBeforeDeleteMany(IReadOnlyCollection<ServiceListItemHistory> entities)
        {
            return base.ValidateBeforeDeleteMany(entities);
        }
    }
}

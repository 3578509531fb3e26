/*
 * Shared base for read-only transaction controllers. It passes its service and validator to the
 * read-only entity base and gives subclasses a fresh transaction id and a common parameter name.
 */
using System;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Application;

namespace Eldatix.TorvaNia.Stock.DailyUse.Controllers
{
    public class TransactionsControllerBase<TEntity> : ReadOnlyEntityController<TEntity>
        where TEntity : class, IIdentifyableType, new()
    {
        protected const string ItemLocationForListParameterName = "list";

        public TransactionsControllerBase(
            IReadOnlyService<TEntity> service,
            IEntityValidationService<TEntity> validationService)
            : base(service, validationService, "Get")
        {
        }

        /// <summary>
        /// Each call returns a new random GUID string, so repeated calls give different ids.
        /// </summary>
        protected string GetTransactionId()
        {
            return Guid.NewGuid().ToString();
        }
    }
}

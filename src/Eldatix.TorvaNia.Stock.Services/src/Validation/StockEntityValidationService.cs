/*
 * Serves as the base for stock entity validators: it hands the repository and event source to the
 * generic entity validation and keeps the event source as StockLog for derived classes.
 */
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.Crosscutting;

namespace Eldatix.TorvaNia.Stock.Services.Validation
{
    public abstract class StockEntityValidationService<TEntity> : EntityValidationService<TEntity>
        where TEntity : class, IEntity
    {
        protected readonly StockEventSource StockLog;

        protected StockEntityValidationService(IEntityRepository<TEntity> repository, StockEventSource log)
            : base(repository, log)
        {
            StockLog = log;
        }
    }
}

/*
 * Validates code entities using only the shared stock entity validation, with no checks of its own
 * beyond the base class.
 */
using Eldatix.TorvaNia.Stock.Contracts.Validation;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Services.Validation
{
    public class CodeEntityValidationService : StockEntityValidationService<CodeEntity>, ICodeEntityValidationService
    {
        public CodeEntityValidationService(ICodeEntityRepository repository, StockEventSource log)
            : base(repository, log)
        {
        }
    }
}

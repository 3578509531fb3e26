/*
 * Exposes assembly item relations through the shared StockEntityService base, passing it the
 * repository and copier with no handler, and keeps the same repository under its specific
 * interface for subclasses.
 */
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Services
{
    public class AssemblyItemRelationService : StockEntityService<AssemblyItemRelation>, IAssemblyItemRelationService
    {
        /// <summary>
        /// The same instance handed to the base constructor, typed as
        /// IAssemblyItemRelationRepository so derived classes can reach its own members.
        /// </summary>
        protected readonly IAssemblyItemRelationRepository _itemRelationRepository;

        public AssemblyItemRelationService(IAssemblyItemRelationRepository repository, ObjectCopier copier)
            : base(repository, copier, null)
        {
            _itemRelationRepository = repository;
        }
    }
}

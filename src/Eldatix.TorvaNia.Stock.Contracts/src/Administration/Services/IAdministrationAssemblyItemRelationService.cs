/*
 * Extends the assembly item relation service with the generic entity, read-only and many-entities
 * services for AssemblyItemRelation, and adds rebuilding relations from a non-null array and
 * deleting relations by assembly id.
 */
using System.Diagnostics.CodeAnalysis;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Domain.Services;
using JetBrains.Annotations;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Services
{
    public interface IAdministrationAssemblyItemRelationService : IAssemblyItemRelationService, IEntityService<AssemblyItemRelation>, IReadOnlyService<AssemblyItemRelation>, IManyEntitiesService<AssemblyItemRelation>
    {
        void ReCreateRelations([NotNull] AssemblyItemRelation[] itemRelations);

        void DeleteRelations(string assemblyId);
    }
}

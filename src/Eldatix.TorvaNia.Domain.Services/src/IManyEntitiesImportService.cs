/*
 * Extends the batch entity service by turning imported instances into entities, keyed by the
 * instance each came from.
 */
using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Services.Contracts;

namespace Eldatix.TorvaNia.Domain.Services
{
    public interface IManyEntitiesImportService<T> : IManyEntitiesService<T>
    {
        IDictionary<IImportedInstance, T> SetupManyInstances(IReadOnlyCollection<IImportedInstance> instances);
    }
}

/*
 * Pairs an imported object with its entity configuration and its keyed values that carry metadata.
 */
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Domain.Services.Contracts
{
    public interface IImportedInstance
    {
        object Instance { get; }
        IEntityConfiguration Configuration { get; }
        IDictionary<string, IValueWithMeta> Metadata { get; }
    }
}

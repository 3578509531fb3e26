/*
 * Describes an entity through its property configurations and the version from which the entity is
 * supplied.
 */
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Domain.Services.Contracts
{
    public interface IEntityConfiguration
    {
        IReadOnlyCollection<IPropertyConfiguration> Properties { get; }

        System.Version SupplyFromVersion { get; }
    }
}

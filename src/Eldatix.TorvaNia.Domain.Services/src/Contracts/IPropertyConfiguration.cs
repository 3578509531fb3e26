/*
 * Describes one property: name, display name, export flag, the version it is supplied from, and
 * per-value supply versions.
 */
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Domain.Services.Contracts
{
    public interface IPropertyConfiguration
    {
        string Name { get; }
        string DisplayName { get; }

        bool IsForExport { get; }

        System.Version SupplyFromVersion { get; }
        IDictionary<object, System.Version> ValuesSuppliedFromVersion { get; }
    }
}

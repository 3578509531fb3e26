/*
 * Extends read-only access to ItemDescriptor with a lookup returning descriptors for an array of
 * item ids.
 */
using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Views;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Services
{
    public interface IItemDescriptorService : IReadOnlyService<ItemDescriptor>
    {
        IEnumerable<ItemDescriptor> Get(string[] itemIds);
    }
}

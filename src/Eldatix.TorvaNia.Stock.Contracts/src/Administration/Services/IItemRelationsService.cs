using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Services
{
    /// <summary>
    /// How items relate: alternatives, catalog matches, spare parts and assemblies.
    /// </summary>
    public interface IItemRelationsService
    {
        AlternativeItemView GetAlternativeItems(string itemId);

        IReadOnlyCollection<ItemRelationsView> GetAlternativeForItems(string itemId);

        IReadOnlyCollection<ItemRelationsView> GetMatchingItems(string itemId);

        IReadOnlyCollection<SparePartRelationView> GetSparePartItems(string[] itemIds);

        IReadOnlyCollection<SparePartRelationView> GetSparePartForItems(string itemId);

        IReadOnlyCollection<AssemblyItemSparePartView> GetAssemblyItemsInheritedSpareParts(string[] assemblyItemIds);

        IReadOnlyCollection<AssemblyItemView> GetAssemblyItems(string itemId, bool isAssembly);
    }
}

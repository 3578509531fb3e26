/*
 * Holds an in-memory list of cost-allocation instances, flattened into CustomerInstance records,
 * and answers whether a given combination exists. Prepare must run before Exists, and each call to
 * it replaces the whole list with everything the repository's Get returns. Exists scans that list.
 */
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Services.Validation.Helpers
{
    internal class CustomerInstance
    {
        public string DefinitionValue { get; set; }
        public string SetId { get; set; }
        public string LevelTypeName { get; set; }
        public string ParentDefinitionValue { get; set; }
    }

    internal class CustomerCAInstances
    {
        private List<CustomerInstance> _instances = new List<CustomerInstance>();

        public void Prepare(ICostAllocationInstanceRepository instanceRepository)
        {
            _instances.Clear();
            // Each record keeps the definition value, the set's ExternalId, the level type name
            // and the parent's definition value, which are the four values Exists compares.
            _instances.AddRange(instanceRepository.Get().Select(x => new CustomerInstance { DefinitionValue = x.Definition.Value, 
                SetId = x.Definition.Level.Set.ExternalId, LevelTypeName = x.Definition.Level.LevelType.Name, ParentDefinitionValue = x.Parent.Definition.Value}).ToArray());
        }

        public bool Exists(string definitionValue, string caSetId, string levelType,string parentDefinitionValue)
        {
            // A match needs all four values to be equal under string ==, where two nulls count as
            // equal. An empty list, for example before Prepare, gives false.
            return _instances.Any(x => x.DefinitionValue == definitionValue && x.SetId == caSetId && x.LevelTypeName == levelType && x.ParentDefinitionValue == parentDefinitionValue);
        }
    }
}

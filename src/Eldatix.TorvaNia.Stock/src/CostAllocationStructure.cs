/*
 * Flat record that spells out a cost allocation path across up to eight levels. It pairs LevelNId
 * with DefinitionNId for N from 0 to 7, and adds a name, an ACL type, an item id and a set id.
 */
namespace Eldatix.TorvaNia.Stock
{
    using Eldatix.TorvaNia.Domain.Model;
    using Eldatix.TorvaNia.Domain.Model.Lookups;

    public class CostAllocationStructure : Entity
    {
        /// <summary>
        /// Each level slot goes with the definition slot of the same number; for example, Level3Id
        /// pairs with Definition3Id.
        /// </summary>
        public string Level0Id { get; set; }

        public string Definition0Id { get; set; }

        public string Level1Id { get; set; }

        public string Definition1Id { get; set; }

        public string Level2Id { get; set; }

        public string Definition2Id { get; set; }

        public string Level3Id { get; set; }

        public string Definition3Id { get; set; }

        public string Level4Id { get; set; }

        public string Definition4Id { get; set; }

        public string Level5Id { get; set; }

        public string Definition5Id { get; set; }

        public string Level6Id { get; set; }

        public string Definition6Id { get; set; }

        public string Level7Id { get; set; }

        public string Definition7Id { get; set; }

        public string Name { get; set; }

        public AclType AclType { get; set; }

        public string ItemId { get; set; }

        public string SetId { get; set; }
    }
}

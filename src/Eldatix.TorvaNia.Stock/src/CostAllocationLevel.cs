/*
 * Describes one level of a cost allocation set: its type, its order in the set and the rules a
 * value must meet. These rules are required, validated, length bounds, value type and allowed
 * values, and the level also holds its definitions.
 */
namespace Eldatix.TorvaNia.Stock
{
    using System.Runtime.Serialization;
    using System.Collections.Generic;

    using Eldatix.TorvaNia.Domain.Model;
    using Eldatix.TorvaNia.Domain.Model.Extensions;
    using Eldatix.TorvaNia.Stock.Lookups;


    /// <summary>
    /// Defines the layer of the unit
    /// </summary>
    public class CostAllocationLevel : Entity, IAuthorizedEntity
    {
        [IgnoreDataMember]
        public int LevelTypeInternalId { get; set; }

        public string LevelTypeId { get; set; }

        public virtual CostAllocationLevelType LevelType { get; set; }

        [IgnoreDataMember]
        public int? SetInternalId { get; set; }

        public string SetId { get; set; }

        public CostAllocationSet Set { get; set; }

        public int? Order { get; set; }

        public bool IsPhysical { get; set; }

        public bool IsRequired { get; set; }

        public bool IsValidated { get; set; }

        public int? MinLength { get; set; }

        public int? MaxLength { get; set; }

        public CostAllocationValueType Type { get; set; }

        /// <summary>
        /// JSON text behind AllowedValues, left out of data-contract serialization.
        /// </summary>
        [IgnoreDataMember]
        public string AllowedValuesInternal { get; set; }

        /// <summary>
        /// The getter parses the JSON on every read and never writes back. Edits to the returned
        /// collection are kept only by assigning it again. Null maps to null both ways.
        /// </summary>
        public ICollection<string> AllowedValues
        {
            get => AllowedValuesInternal?.FromJsonString<ICollection<string>>();
            set => AllowedValuesInternal = value?.ToJsonString();
        }

        public virtual ICollection<CostAllocationDefinition> Definitions { get; set; }


        public override string ToString()
        {
            // Prints an empty name when LevelType is not set.
            return "CostAllocationLevel(name=" + (LevelType == null ? "" : LevelType.Name) + ")";
        }
    }
}

/*
 * Abstract base shared by quantity restrictions, holding the item's string id, a name, an AclType
 * and a piece count; subclasses add only their own scope fields.
 */
using System;

using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Lookups;

namespace Eldatix.TorvaNia.Stock
{
    public abstract class QuantityRestriction : Entity
    {
        public string ItemId { get; set; }

        public string Name { get; set; }

        public AclType Type { get; set; }

        public int NumberOfPieces { get; set; }
    }
}

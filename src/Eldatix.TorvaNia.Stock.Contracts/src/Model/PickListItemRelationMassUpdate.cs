/*
 * Sets the quantity to pick for one pick list item relation, identified by Id through
 * IIdentifyableType.
 */
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Stock.Contracts.Model
{
    public class PickListItemRelationMassUpdate: IIdentifyableType
    {
        public string Id { get; set; }
        public int QuantityForPick { get; set; }
    }
}

/*
 * Base for overview rows, holding nullable new, used, refurbished and picked quantities and a
 * non-nullable MaxQuantity that defaults to zero.
 */
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Views
{
    public abstract class OverviewQuantity
    {
        public int? NewQuantity { get; set; }

        public int? UsedQuantity { get; set; }

        public int? RefurbishedQuantity { get; set; }

        public int? PickedQuantity { get; set; }

        public int MaxQuantity { get; set; }
    }
}

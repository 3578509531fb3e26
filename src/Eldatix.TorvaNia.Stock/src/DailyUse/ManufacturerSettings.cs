/*
 * Stored pair of a manufacturer name and its manufacturer id.
 */
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Stock.DailyUse
{
    public class ManufacturerSettings : Entity
    {
        public string Name { get; set; }

        public string ManufacturerId { get; set; }
    }
}

/*
 * Three optional integer extents, X, Y and Z, each nullable.
 */
namespace Eldatix.TorvaNia.Stock
{
    public class Dimension
    {
        public int? X { get; set; }

        public int? Y { get; set; }

        public int? Z { get; set; }
    }
}

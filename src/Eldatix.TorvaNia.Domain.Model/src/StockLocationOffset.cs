/*
 * Optional integer X and Y offsets for a stock location.
 */
namespace Eldatix.TorvaNia.Domain.Model
{
	public class StockLocationOffset
	{
        #region Properties

        public int? X { get; set; }

        public int? Y { get; set; }

        #endregion Properties
    }
}

/*
 * Optional floating-point X and Y scale factors for a stock location.
 */
namespace Eldatix.TorvaNia.Domain.Model
{
	public class StockLocationScale
	{
        #region Properties

        public double? X { get; set; }

        public double? Y { get; set; }

        #endregion Properties
    }
}

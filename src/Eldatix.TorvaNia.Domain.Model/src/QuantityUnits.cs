/*
 * Relates dispense units to purchase units through two ratios. The default is one piece to one
 * piece.
 */
namespace Eldatix.TorvaNia.Domain.Model
{
    public class QuantityUnits
    {

        #region Properties
        public int? PurchaseUnitRatio { get; set; }
        public int? DispenseUnitRatio { get; set; }
        public Lookups.UnitOfMeasure? PurchaseUnit { get; set; }
        public Lookups.UnitOfMeasure? DispenseUnit { get; set; }
        #endregion

        #region Static Properties

        /// <summary>
        /// Being expression-bodied, each read builds a new instance, so changing the result does
        /// not affect later reads.
        /// </summary>
        public static QuantityUnits Default =>
            new QuantityUnits
            {
                DispenseUnit = Lookups.UnitOfMeasure.Pieces,
                DispenseUnitRatio = 1,
                PurchaseUnit = Lookups.UnitOfMeasure.Pieces,
                PurchaseUnitRatio = 1
            };

        #endregion Static Properties

        #region Overrides
        public override string ToString()
        {
            // For Default this gives "1 of Pieces = 1 of Pieces". A null ratio or unit prints as
            // empty text.
            return string.Format("{0} of {1} = {2} of {3}", this.DispenseUnitRatio, this.DispenseUnit, this.PurchaseUnitRatio, this.PurchaseUnit);
        }
        #endregion
    }
}

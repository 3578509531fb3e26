namespace Eldatix.TorvaNia.Domain.Model.Lookups
{
    /// <summary>
    /// The unit a price is given per; the units of UnitOfMeasure, without Qty.
    /// </summary>
    public enum PerUnitOfMeasure
    {
        Pieces,
        Each,
        Packages,
        Boxes,
        Bags,
        Bales,
        Barrels,
        Bottles,
        Bundles,
        Cans,
        Cartons,
        Pallets,
        Rolls,
        Tubes,
        Millimeters,
        Centimeters,
        Decimeters,
        Meters,
        Inches,
        Feets,
        Milliliters,
        Centiliters,
        Deciliters,
        Liters,
        Gallons,
        Grams,
        Hectograms,
        Kilograms,
        Pounds,
    }
}

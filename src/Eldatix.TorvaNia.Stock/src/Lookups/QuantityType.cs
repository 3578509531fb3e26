namespace Eldatix.TorvaNia.Stock.Lookups
{
    /// <summary>
    /// How pick quantities are given: custom or whole packages.
    /// </summary>
    public enum QuantityType
    {
        Custom = 0,
        Package = 1,
        Packages = Package,
        PackageQuantity = Package,
    }
}

namespace Eldatix.TorvaNia.Stock.Lookups
{
    /// <summary>
    /// Which price is shown.
    /// </summary>
    public enum PriceType
    {
        NetPrice = 0,
        GrossPrice = 1,
        OneTime = 2,
    }
}

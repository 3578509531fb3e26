namespace Eldatix.TorvaNia.Domain.Model.Lookups
{
    /// <summary>
    /// Where the currency symbol stands.
    /// </summary>
    public enum CurrencyPosition
    {
        Suffix = 1,
        Prefix = 0,
        After = Suffix,
        Before = Prefix,
    }
}

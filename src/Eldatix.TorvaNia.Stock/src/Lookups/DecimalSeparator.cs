namespace Eldatix.TorvaNia.Domain.Model.Lookups
{
    /// <summary>
    /// The character that separates the decimals (customer setting, kept in the settings view as
    /// the member's name).
    /// </summary>
    public enum DecimalSeparator
    {
        Comma = 0,
        Dot = 1,
        Space = 2,
    }
}

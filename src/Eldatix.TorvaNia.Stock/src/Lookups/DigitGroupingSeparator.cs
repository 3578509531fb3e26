namespace Eldatix.TorvaNia.Domain.Model.Lookups
{
    /// <summary>
    /// The character that groups the digits of large numbers (customer setting, kept in the
    /// settings view as the member's name).
    /// </summary>
    public enum DigitGroupingSeparator
    {
        Space = 0,
        Comma = 1,
        Dot = 2,
    }
}

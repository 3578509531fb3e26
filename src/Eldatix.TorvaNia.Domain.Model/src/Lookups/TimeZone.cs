namespace Eldatix.TorvaNia.Domain.Model.Lookups
{
    /// <summary>
    /// Fixed UTC offsets, named by sign and whole hours (Minus3 is UTC-3).
    /// </summary>
    public enum TimeZone
    {
        Utc,
        Minus12,
        Minus11,
        Minus10,
        Minus9,
        Minus8,
        Minus7,
        Minus6,
        Minus5,
        Minus4,
        Minus3,
        Minus2,
        Minus1,
        Plus1,
        Plus2,
        Plus3,
        Plus4,
        Plus5,
        Plus6,
        Plus7,
        Plus8,
        Plus9,
        Plus10,
        Plus11,
        Plus12,
        Plus13,
        Plus14,
    }
}

namespace Eldatix.TorvaNia.Stock.Lookups
{
    /// <summary>
    /// What a reference points to.
    /// </summary>
    public enum ReferenceType
    {
        None = 0,
        Internal = 1,
        External = 2,
        Item = 3,
        TransactionItem = 4,
        MasterData = 5,
    }
}

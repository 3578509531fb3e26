namespace Eldatix.TorvaNia.Stock.Lookups
{
    /// <summary>
    /// Why an assignment quantity changed.
    /// </summary>
    public enum ChangeReason
    {
        Inventory = 0,
        ManualWithdrawal = 1,
        ItemWithdrawn = 2,
        ItemDeposited = 3,
        StockIn = 4,
        Return = 5,
        Other = 6,
        ItemService = 7,
        IssueTransaction = 8,
        InventoryAdjustment = 9,
        AssignmentCreated = 10,
        Adjust = 11,
    }
}

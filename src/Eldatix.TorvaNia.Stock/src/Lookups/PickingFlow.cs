namespace Eldatix.TorvaNia.Stock.Lookups
{
    /// <summary>
    /// Order of choices while picking.
    /// </summary>
    public enum PickingFlow
    {
        ItemFirst = 0,
        CostAllocationFirst = 1,
        OW = 2,
        GoodsIssue = 3,
        Demand = 4,
    }
}

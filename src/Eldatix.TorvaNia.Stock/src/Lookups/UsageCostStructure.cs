namespace Eldatix.TorvaNia.Stock.Lookups
{
    /// <summary>
    /// How the usage cost of an item is charged.
    /// </summary>
    public enum UsageCostStructure
    {
        None = 0,
        Estimated = 1,
        Hourly = 2,
        ChargePerTime = 3,
        Instance = 4,
        Empty = 5,
        Total = 6,
        Percentage = 7,
        PerPick = 8,
        Job = 9,
        ChargePerItemAndTime = 10,
        FixedPerPick = 11,
        PercentageOfStandardCost = 12,
        PerItemState = 13,
        PerTimeInCa = 14,
    }
}

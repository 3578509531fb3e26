namespace Eldatix.TorvaNia.Stock.Lookups
{
    /// <summary>
    /// How the value of a cost-allocation level is given.
    /// </summary>
    public enum CostAllocationValueType
    {
        Text = 0,
        List = 1,
        Hierarchy = 2,
        HierarchyStep = 3,
        Fixed = 4,
        EquipmentOrModel = 5,
        ConstantDefinition = 6,
        Configurable = 7,
        Readonly = 8,
        Cost = 9,
    }
}

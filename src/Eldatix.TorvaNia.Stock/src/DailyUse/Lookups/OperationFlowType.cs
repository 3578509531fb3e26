namespace Eldatix.TorvaNia.Stock.DailyUse.Lookups
{
    /// <summary>
    /// Flow a daily-use operation belongs to.
    /// </summary>
    public enum OperationFlowType
    {
        NonAssemblyPick = 0,
        ServiceCalibration = 1,
    }
}

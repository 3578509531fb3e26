namespace Eldatix.TorvaNia.Stock.Lookups
{
    /// <summary>
    /// Unit in which the life of a tool is counted.
    /// </summary>
    public enum ToolLifeUnit
    {
        Pieces = 0,
        Minutes = 1,
        Meters = 2,
    }
}

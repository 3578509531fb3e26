namespace Eldatix.TorvaNia.Stock.Lookups
{
    /// <summary>
    /// Sort order of manipulation lists.
    /// </summary>
    public enum ManipulationSortType
    {
        Item = 0,
        Location = 2,
        LocationSort = 1,
        ItemDueDate = 3,
    }
}

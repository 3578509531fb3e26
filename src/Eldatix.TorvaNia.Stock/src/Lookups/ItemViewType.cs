namespace Eldatix.TorvaNia.Stock.Lookups
{
    /// <summary>
    /// What is shown for an item.
    /// </summary>
    public enum ItemViewType
    {
        Image = 0,
        Drawing = 1,
        ItemInformation = 2,
    }
}

namespace Eldatix.TorvaNia.Stock.Lookups
{
    /// <summary>
    /// How items are grouped for an integration export.
    /// </summary>
    public enum ItemIntegrationGropingType
    {
        ItemConfiguration = 0,
        CouplingSize = 1,
    }
}

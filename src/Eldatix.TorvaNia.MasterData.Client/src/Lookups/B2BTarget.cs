namespace Eldatix.TorvaNia.MasterData.Lookups
{
    /// <summary>
    /// Where a vendor's orders go over B2B; None when the vendor has no B2B integration.
    /// </summary>
    public enum B2BTarget
    {
        None
    }
}

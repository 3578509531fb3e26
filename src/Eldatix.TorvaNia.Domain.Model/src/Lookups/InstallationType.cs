namespace Eldatix.TorvaNia.Domain.Model.Lookups
{
    public enum InstallationType
    {
        NotDefined = 0,
        Residential,
        InternalSupplyChain,
    }
}

namespace Eldatix.TorvaNia.Stock.Lookups
{
    /// <summary>
    /// Role of a cabinet in a set of connected cabinets.
    /// </summary>
    public enum CabinetType
    {
        Master = 0,
        Slave = 1,
        CabinetTypeMaster = Master,
        CabinetTypeSlave = Slave,
        Type2 = 2,
    }
}

namespace TorvaNia.VendingMachines.Adapters.HanelLift.Telegrams
{
    /// <summary>
    /// Advisory shown to the operator on the lift (X parameter of an information telegram with ER=10).
    /// </summary>
    internal enum OperatorAdvisory : short
    {
        None = 0,
        RemoveItemsFromShelf = 1,
        CheckShelfLoad = 2,
        MaintenanceRequired = 3
    }
}

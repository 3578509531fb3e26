namespace Eldatix.TorvaNia.Domain.Model.Lookups
{
    [System.Flags]
    public enum AccessRight
    {
        None = 0,
        Create = 1,
        Read = 2,
        Update = 4,
        Delete = 8,
        Execute = 16,
        ShopFloorInterfaceRead = 32,
        AllCrud = Create | Read | Update | Delete | ShopFloorInterfaceRead,
        Write = 64,
        Deny = 128,
        Granted = 256,
        AllTeams = 512,
        LimitedToTeam = 1024,
        Controller = 2048,
        Warehouse = 4096,
    }
}

namespace Eldatix.TorvaNia.Stock.DailyUse.Client.Model
{
    /// <summary>
    /// The vending adapter of a storage device, as the stock service knows it by manufacturer. The
    /// values are the vending machines' AdapterType values, which travel as int between the two.
    /// </summary>
    public enum VendingAdapterType
    {
        Undefined = 0,
        GenericDrawer = 1,
        Lista,
        Lista2023,
        Lantario,
        NorteTor,
        Lantario_TB300,
        Mph,
        LORRIFEN,
        NORBETRA_L_03,
        NORBETRA_L_05,
        Axcess,
        Edge,
        Solo,
        MegaStore,
        AutoCribTX750,
        AutoCribVX500,
        AutoCribVX1000,
        AutoCribLX2000,
        AutoCribAutoLockerFX,
        KardexShuttleXP,
        KardexMegamatRS,
        SignifiToolbox,
        ModulaLift,
        MphAvc100,
        GalritoCompact,
        HanelLift,
        NORBETRA_L_05_2,
        AhnoSmartLock,
        AhnoToolAssembly
    }
}

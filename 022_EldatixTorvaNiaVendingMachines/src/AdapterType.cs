namespace Eldatix.TorvaNia.VendingMachines
{
    /// <summary>
    /// Returning machine adapter type
    /// </summary>
    public enum AdapterType
    {
        Undefined = 0,
        GenericDrawer = 1,
        /// <summary>
        /// Unnumbered members count on from GenericDrawer: Lista = 2, Lantario = 4, AhnoToolAssembly
        /// = 29. Inserting a member shifts every later value, including ints passed to
        /// VendingMachineRequest.Create.
        /// </summary>
        Lista,
        Lista2023,
        Lantario,
        NorteTor,
        Lantario_TB300,
        Mph,
        // NORBETRA-L-01
        LORRIFEN,
        // NORBETRA-L-03
        NORBETRA_L_03,
        // NORBETRA-L-05
        NORBETRA_L_05,
        Axcess,
        // Edge
        Edge,
        // Solo
        Solo,
        MegaStore,
        // Autocrib TX750
        AutoCribTX750,
        // Autocrib VX500
        AutoCribVX500,
        // Autocrib VX1000
        AutoCribVX1000,
        // Autocrib LX2000
        AutoCribLX2000,
        // Autocrib AutoLocker FX
        AutoCribAutoLockerFX,
        // Kardex ShuttleXP
        KardexShuttleXP,
        // Kardex Megamat RS
        KardexMegamatRS,
        SignifiToolbox,
        ModulaLift,
        // MPH-AVC-100
        MphAvc100,
        GalritoCompact,
        HanelLift,
        NORBETRA_L_05_2,
        AhnoSmartLock,
        AhnoToolAssembly, 
    }
}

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
        // Names used by newer callers. Appended so that the values above stay unchanged; a name
        // for a device listed above takes that member's value.
        NoAdapter = Undefined,
        LantarioTB300 = Lantario_TB300,
        FMBL03 = NORBETRA_L_03,
        FMBL05 = NORBETRA_L_05,
        FMBL05_2 = NORBETRA_L_05_2,
        GalritoCompactLift = GalritoCompact,
        Galrito = GalritoCompact,
        Hanel = HanelLift,
        Kardex = KardexMegamatRS,
        KardexMegamat = KardexMegamatRS,
        KardexTower = KardexShuttleXP,
        KardexShuttle = KardexShuttleXP,
        // Show module sends the ModulaLift manufacturer as KardexMove.
        KardexMove = ModulaLift,
        AhnoMultiFieldSmartLock = AhnoToolAssembly,
        AhnoSmartLockTool = AhnoToolAssembly,
        AhnoDual = AhnoToolAssembly,
        AhnoSolo = AhnoSmartLock,
        AUTOCRIB = AutoCribTX750,
        LantarioAsk600TbX = 30,
        DaesangHanelLift,
        HorstU24,
        HorstU24_V3,
        ApexRobotic,
        ApexNonRobotic,
        ApexNonRoboticWithTorque
    }
}

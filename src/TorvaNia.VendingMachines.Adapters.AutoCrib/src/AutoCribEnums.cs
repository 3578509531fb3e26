namespace TorvaNia.VendingMachines.Adapters.AutoCrib
{
    /// <summary>
    /// Rotating parts of the carousel machines.
    /// </summary>
    public enum Platters
    {
        MainPlatter,
        LargePlatter,
        SmallPlatter,
        SmallPlatter2,
        SmallPlatter3,
        LowerTambour,
        UpperTambour
    }

    /// <summary>
    /// Outcome of a FET (fetch/rotate to position) command.
    /// </summary>
    public enum FETResult
    {
        Success,
        MoveError,
        DoorOpenedError,
        CalibrationError
    }
}

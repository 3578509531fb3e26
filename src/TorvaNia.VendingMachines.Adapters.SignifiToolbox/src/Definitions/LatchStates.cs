namespace TorvaNia.VendingMachines.Adapters.SignifiToolbox.Definitions
{
    /// <summary>
    /// States and failure codes come as one character in a report field; each member's value is
    /// that character's code.
    /// </summary>
    internal enum DrawerLatchState : ushort
    {
        Unknown = 0,
        Closed = 'C',
        FullyOpened = 'O',
    }

    internal enum CompartmentLatchState : ushort
    {
        Unknown = 0,
        Closed = 'C',
        Opened = 'O',
        AlreadyUnlocked = 'U',
    }

    internal enum DrawerLatchStatusFailed : ushort
    {
        Unknown = 0,
    }

    internal enum DrawerOpenFailed : ushort
    {
        Unknown = 0,
    }

    internal enum CompartmentLatchStateFailed : ushort
    {
        Unknown = 0,
    }

    internal enum CompartmentOpenFailed : ushort
    {
        Unknown = 0,
        TooldboxToUIBufferOverflow = 'B',
    }

    /// <summary>
    /// Dimension code of a cabinet's drawers, as the toolbox reports it.
    /// </summary>
    internal enum DrawerDimensions : short
    {
        Unknown = 0,
    }
}

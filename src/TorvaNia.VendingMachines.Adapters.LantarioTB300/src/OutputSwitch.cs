namespace TorvaNia.VendingMachines.Adapters.LantarioTB300
{
    /// <summary>
    /// Value sent in the OUTPUT command: 1 switches the output on, 0 off.
    /// </summary>
    internal enum OutputSwitch
    {
        Off = 0,
        On = 1,
        OFF = Off,
        ON = On,
    }
}

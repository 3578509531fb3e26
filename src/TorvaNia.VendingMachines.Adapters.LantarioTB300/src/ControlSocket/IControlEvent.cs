namespace TorvaNia.VendingMachines.Adapters.LantarioTB300.ControlSocket
{
    /// <summary>
    /// A message the TB control sends on its own (state change, reader, dispense report); the
    /// serial number names the cabinet it concerns.
    /// </summary>
    internal interface IControlEvent
    {
        long? SerialNo { get; }
    }
}

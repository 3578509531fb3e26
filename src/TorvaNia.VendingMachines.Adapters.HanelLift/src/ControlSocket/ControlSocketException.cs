namespace TorvaNia.VendingMachines.Adapters.HanelLift.ControlSocket
{
    using System;

    /// <summary>
    /// The control socket of a lift controller could not be used (not connected, send failed, no status in time).
    /// </summary>
    internal class ControlSocketException : Exception
    {
        public ControlSocketException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}

namespace TorvaNia.VendingMachines.Adapters.HanelLift.ControlSocket
{
    using System;
    using Telegrams;

    /// <summary>
    /// A telegram received from the lift controller.
    /// </summary>
    internal class ControlEventArgs : EventArgs
    {
        public ControlEventArgs(ITelegramInfo data)
        {
            this.Data = data;
        }

        public ITelegramInfo Data { get; }
    }
}

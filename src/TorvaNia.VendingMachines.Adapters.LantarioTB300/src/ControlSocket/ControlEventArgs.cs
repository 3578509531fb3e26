/*
 * Event argument that carries one decoded protocol Content to control event handlers.
 */
using System;
using TorvaNia.VendingMachines.Adapters.LantarioTB300.Protocol;

namespace TorvaNia.VendingMachines.Adapters.LantarioTB300.ControlSocket
{
    internal class ControlEventArgs : EventArgs
    {
        public Content Data { get; set; }
    }
}

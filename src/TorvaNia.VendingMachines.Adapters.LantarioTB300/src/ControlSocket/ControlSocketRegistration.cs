using System;

namespace TorvaNia.VendingMachines.Adapters.LantarioTB300.ControlSocket
{
    /// <summary>
    /// One cabinet (serial number) listening on the control socket of its TB control ("ip:port").
    /// </summary>
    internal class ControlSocketRegistration
    {
        public ControlSocketRegistration(string ipAddress, int portNo, long serialNo, EventHandler<ControlEventArgs> handler)
        {
            IPAddress = ipAddress;
            PortNo = portNo;
            SerialNo = serialNo;
            Handler = handler;
        }

        public string SocketId => ControlSocketHandler.GetSocketId(IPAddress, PortNo);

        public string IPAddress { get; }

        public int PortNo { get; }

        public long SerialNo { get; }

        public EventHandler<ControlEventArgs> Handler { get; }
    }
}

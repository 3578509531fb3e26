namespace TorvaNia.VendingMachines.Adapters.HanelLift.ControlSocket
{
    using System;
    using Telegrams;

    /// <summary>
    /// One lift access point registered on the control socket of its controller ("ip:port").
    /// </summary>
    internal class ControlSocketRegistration
    {
        public ControlSocketRegistration(string ipAddress, int portNo, string liftNo, short accessPointNo, EventHandler<ControlEventArgs> handler)
        {
            this.IPAddress = ipAddress;
            this.PortNo = portNo;
            this.LiftNo = liftNo;
            this.AccessPointNo = accessPointNo;
            this.Handler = handler;
        }

        public string SocketId => $"{this.IPAddress}:{this.PortNo}";

        public string IPAddress { get; }

        public int PortNo { get; }

        public string LiftNo { get; }

        public short AccessPointNo { get; }

        public EventHandler<ControlEventArgs> Handler { get; }

        /// <summary>
        /// True when the telegram is addressed to this lift and access point ("7" and "007" are the same lift).
        /// </summary>
        public bool Matches(ITelegramInfo telegram)
        {
            return ControlStates.NormalizeLiftNo(telegram.LiftNo) == ControlStates.NormalizeLiftNo(this.LiftNo)
                && telegram.AccessPoint == this.AccessPointNo;
        }
    }
}

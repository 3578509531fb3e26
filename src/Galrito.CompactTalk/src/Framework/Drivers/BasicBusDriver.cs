using System;
using Galrito.CompactTalk.Framework.Logging;

namespace Galrito.CompactTalk.Framework.Drivers
{
    ///<summary>
    ///This class provides support for the BusDriver version of Driver, the driver is a physical bus
    ///driver, for example a serial, CANOpne or Ethernet driver.
    ///</summary>
    public abstract class BasicBusDriver
    {
        public abstract IOConnectResult Connect();

        public abstract void Disconnect();

        public abstract IOConnectResult Reconnect();

        /// <summary>
        /// Takes the node id so one bus driver serves every node sharing the connection; node
        /// drivers pass their Node.
        /// </summary>
        public abstract T Execute<T>(Int32 node, IORequest request) where T : IORequestResult, new();
    }
}

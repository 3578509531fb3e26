using System;
using System.Threading;

namespace TorvaNia.VendingMachines.Adapters.AhnoSmartLock
{
    /// <summary>
    /// One link to the Ahno boards (a serial port). Commands are sent one at a time and the reply
    /// frame is returned as received.
    /// </summary>
    internal interface ICommunication
    {
        bool IsOpen { get; }

        string PortName { get; }

        void Open();

        void Close();

        byte[] SendCommand(byte[] command, TimeSpan? maxResponseWaitTime = null, CommunicationRetryContext retryContext = null,
            CancellationToken cancellationToken = default);
    }
}

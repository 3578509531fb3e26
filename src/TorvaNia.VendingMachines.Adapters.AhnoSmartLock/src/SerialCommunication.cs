/*
 * Talks to one COM port at 19200 baud, 8 data bits, no parity, one stop bit. Open starts a watcher
 * that sends incoming data to the response collector. SendCommand logs the frame as hex, resets
 * the collector, writes the bytes and then waits for a result, one second by default. The adapter
 * uses each instance both as its port channel and as the lock object for that port.
 */
using Eldatix.TorvaNia.VendingMachines.CrossCutting;
using System;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;

namespace TorvaNia.VendingMachines.Adapters.AhnoSmartLock
{
    internal class SerialCommunication : ICommunication
    {
        protected readonly SerialPort _port;
        private readonly SerialCommunicationResponse _response;

        public SerialCommunication(short portNo)
        {
            _port = new SerialPort($"COM{portNo}", 19200, Parity.None, 8, StopBits.One);
            _response = new SerialCommunicationResponse(_port);
        }

        public bool IsOpen => _port.IsOpen;

        public void Open()
        {
            _port.Open();
            SerialDataReceivedWatch.Start(_port, _response.OnDataReceived);
        }

        public void Close() => _port.Close();

        public string PortName => _port.PortName;

        public byte[] SendCommand(byte[] command, TimeSpan? maxResponseWaitTime = null, CommunicationRetryContext retryContext = null, 
            CancellationToken token = default)
        {
            VendingMachinesEventSource.Log.Info($"Ahno ({_port?.PortName}): Sending command: {ProtocolHelper.BytesToHexString(command)}");
            // The reset happens before the write, so the wait that follows starts from a reset
            // collector.
            _response.Reset();
            // An empty command writes nothing, but the method still waits for a response.
            if (command?.Any() == true)
            {
                WriteBytes(command);
            }

            return _response.GetResult(maxResponseWaitTime ?? TimeSpan.FromSeconds(1), token);
        }

        protected void WriteBytes(byte[] bytes)
        {
            try
            {
                _port.Write(bytes, 0, bytes.Length);
            }
            catch (InvalidOperationException ex)
            {
                // Invalid operation is thrown when attempt to write into not opened port
                // IO exception used to prevent communication broke
                throw new IOException(ex.Message, ex);
            }
        }
    }
}

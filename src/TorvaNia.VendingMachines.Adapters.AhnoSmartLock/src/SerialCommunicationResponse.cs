using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;

namespace TorvaNia.VendingMachines.Adapters.AhnoSmartLock
{
    /// <summary>
    /// Collects the bytes the port receives after a command until one whole frame is in: the
    /// start bytes, then the length byte (offset 4) that counts the whole frame.
    /// </summary>
    internal class SerialCommunicationResponse
    {
        private readonly SerialPort _port;
        private readonly List<byte> _buffer = new List<byte>();
        private readonly ManualResetEventSlim _complete = new ManualResetEventSlim(false);

        public SerialCommunicationResponse(SerialPort port)
        {
            _port = port;
            _port.DataReceived += OnDataReceived;
        }

        public void Reset()
        {
            lock (_buffer)
            {
                _buffer.Clear();
                _complete.Reset();
            }
        }

        /// <summary>
        /// Returns the frame once complete, or whatever arrived when the wait ends (possibly
        /// nothing); the caller's frame parser tells a short frame apart.
        /// </summary>
        public byte[] GetResult(TimeSpan maxWaitTime, CancellationToken token)
        {
            try
            {
                _complete.Wait(maxWaitTime, token);
            }
            catch (OperationCanceledException)
            {
            }

            lock (_buffer)
            {
                return _buffer.ToArray();
            }
        }

        internal void OnDataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            var count = _port.BytesToRead;
            if (count <= 0)
                return;
            var bytes = new byte[count];
            var read = _port.Read(bytes, 0, count);
            Add(bytes, read);
        }

        internal void Add(byte[] bytes, int count)
        {
            lock (_buffer)
            {
                for (var i = 0; i < count; i++)
                {
                    // Bytes before the first start byte are noise from an earlier exchange.
                    if (_buffer.Count == 0 && bytes[i] != ProtocolConfig.StartBytes[0])
                        continue;
                    _buffer.Add(bytes[i]);
                }

                if (_buffer.Count > 4 && _buffer.Count >= _buffer[4])
                {
                    _complete.Set();
                }
            }
        }
    }
}

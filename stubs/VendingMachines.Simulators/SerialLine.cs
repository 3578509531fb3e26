// Stand-in for the vending devices (not the real devices): base of the serial device simulators.
namespace VendingMachines.Simulators
{
    using System;
    using System.Collections.Generic;
    using System.IO.Ports;
    using System.Linq;
    using System.Threading;

    /// <summary>
    /// The device end of a serial line (8N1, 9600 baud unless the device says otherwise): a reading thread gathers the bytes
    /// received in Pending, and the device logic takes its frames from there.
    /// </summary>
    public abstract class SerialLine : IDisposable
    {
        private readonly SerialPort _port;
        private readonly List<byte[]> _frames = new List<byte[]>();
        private Thread _reader;
        private volatile bool _stopped;

        protected SerialLine(string devicePath, int readTimeout, int baudRate = 9600)
        {
            _port = new SerialPort(devicePath, baudRate, Parity.None, 8, StopBits.One) { ReadTimeout = readTimeout };
        }

        /// <summary>
        /// Bytes received and not yet taken as frames; only the reading thread uses it.
        /// </summary>
        protected List<byte> Pending { get; } = new List<byte>();

        /// <summary>
        /// Every frame recorded, in order.
        /// </summary>
        protected byte[][] RecordedFrames
        {
            get { lock (_frames) return _frames.ToArray(); }
        }

        /// <summary>
        /// Opens the line and starts reading it.
        /// </summary>
        protected void Open()
        {
            _port.Open();
            _reader = new Thread(Read) { IsBackground = true, Name = GetType().Name };
            _reader.Start();
        }

        private void Read()
        {
            var chunk = new byte[256];
            while (!_stopped)
            {
                int count;
                try
                {
                    count = _port.Read(chunk, 0, chunk.Length);
                }
                catch (TimeoutException)
                {
                    count = 0;
                }
                catch (Exception)
                {
                    return;
                }

                if (count > 0)
                {
                    Pending.AddRange(chunk.Take(count));
                    OnReceived();
                }
                OnTick();
            }
        }

        /// <summary>
        /// Called on the reading thread after bytes were added to Pending.
        /// </summary>
        protected abstract void OnReceived();

        /// <summary>
        /// Called on the reading thread after every read, also when nothing came within the read timeout.
        /// </summary>
        protected virtual void OnTick()
        {
        }

        protected void Record(byte[] frame)
        {
            lock (_frames) _frames.Add(frame);
        }

        protected void Write(params byte[] bytes)
        {
            _port.Write(bytes, 0, bytes.Length);
        }

        public virtual void Dispose()
        {
            _stopped = true;
            _reader?.Join(1000);
            if (_port.IsOpen)
                _port.Close();
        }
    }
}

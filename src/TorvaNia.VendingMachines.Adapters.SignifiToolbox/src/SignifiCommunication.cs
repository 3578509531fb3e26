using System;
using System.IO;
using System.IO.Ports;
using System.Text;

namespace TorvaNia.VendingMachines.Adapters.SignifiToolbox
{
    /// <summary>
    /// The toolbox on a serial port (COMn, 9600 8N1).
    /// </summary>
    internal class SignifiCommunication : Communication
    {
        private readonly SerialPort _port;
        private readonly SerialDataReceivedEventHandler _dataReceived;

        public SignifiCommunication(short comPortNo)
        {
            _port = new SerialPort($"COM{comPortNo}", 9600, Parity.None, 8, StopBits.One) { Encoding = Encoding.ASCII };
            _port.DataReceived += _dataReceived = (s, e) =>
            {
                try
                {
                    OnDataReceived(_port.ReadExisting());
                }
                catch (InvalidOperationException)
                {
                }
            };
        }

        public override bool IsOpen => _port.IsOpen;

        public override void Open()
        {
            _port.Open();
            SerialDataReceivedWatch.Start(_port, _dataReceived);
        }

        public override void Close() => _port.Close();

        protected override void Write(string frame)
        {
            try
            {
                _port.Write(frame);
            }
            catch (InvalidOperationException ex)
            {
                // Writing to a port that is not open: an IOException lets the caller's retry reopen it.
                throw new IOException(ex.Message, ex);
            }
        }
    }
}

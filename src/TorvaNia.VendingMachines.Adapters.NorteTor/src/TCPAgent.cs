using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Eldatix.TorvaNia.VendingMachines.CrossCutting;

namespace TorvaNia.VendingMachines.Adapters.NorteTor
{
    /// <summary>
    /// One TCP connection to the ASK control. A command goes out as compiled text (one byte per
    /// character); a reply is read until a chunk ends with ETX (3).
    /// </summary>
    internal class TCPAgent : IDisposable
    {
        private const int DefaultBufferSize = 2048;

        private readonly IAdapterCommandCompiler _compiler;
        private Socket _clientSocket;

        public TCPAgent(IAdapterCommandCompiler compiler)
        {
            _compiler = compiler;
        }

        public string Address { get; private set; }

        public int Port { get; private set; }

        public string LastError { get; private set; }

        public bool Connect(string ipAddress, int portNo, int? connectTimeout = null)
        {
            try
            {
                DisposeSocket();
                Address = ipAddress;
                Port = portNo;
                var serverEndPoint = new IPEndPoint(IPAddress.Parse(Address), Port);
                _clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                if (connectTimeout == null)
                {
                    _clientSocket.Connect(serverEndPoint);
                }
                else if (!_clientSocket.BeginConnect(serverEndPoint, null, null).AsyncWaitHandle.WaitOne(connectTimeout.Value, true))
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                LastError = e.Message;
                return false;
            }

            return _clientSocket.Connected;
        }

        /// <summary>
        /// Sends the command and returns the reply in marked text, or null when none came.
        /// </summary>
        public string Send(string command)
        {
            if (command == null)
            {
                throw new Exception("TCPAgent: commandText is not set.");
            }

            if (_clientSocket == null || !_clientSocket.Connected)
            {
                return null;
            }

            ClearSocketBuffer();
            _clientSocket.Send(ToBytes(_compiler.CompileForDevice(command)));
            var response = Receive(TimeSpan.FromSeconds(10));
            VendingMachinesEventSource.Log.Info($"NorteTor TCP: command '{command}', response '{response}'");
            return response;
        }

        /// <summary>
        /// Sends the command, then reads replies until a successful one or until the timeout
        /// (milliseconds) ends; returns the last reply read.
        /// </summary>
        public string SendAndWaitSuccessResponse(string command, int timeout)
        {
            var response = Send(command);
            var end = DateTimeOffset.UtcNow.AddMilliseconds(timeout);
            while (!ASK200CommandBuilder.IsResponseSuccess(response) && DateTimeOffset.UtcNow < end && _clientSocket?.Connected == true)
            {
                var next = Receive(end - DateTimeOffset.UtcNow);
                if (next != null)
                {
                    response = next;
                }
            }
            return response;
        }

        private string Receive(TimeSpan firstDataTimeout)
        {
            var totalData = new List<byte>();
            var buffer = new byte[DefaultBufferSize];
            var timeoutForReceiving = DateTimeOffset.UtcNow + firstDataTimeout;
            while (true)
            {
                if (_clientSocket.Available == 0)
                {
                    if (_clientSocket.Connected && !_clientSocket.Poll(0, SelectMode.SelectRead))
                    {
                        if (DateTimeOffset.UtcNow > timeoutForReceiving)
                            return null;
                        Thread.Sleep(10);
                        continue;
                    }

                    return null;
                }

                var count = _clientSocket.Receive(buffer, 0, DefaultBufferSize, SocketFlags.None, out var errorCode);
                if (errorCode != SocketError.Success || count == 0)
                {
                    LastError = errorCode.ToString();
                    return null;
                }

                timeoutForReceiving = DateTimeOffset.UtcNow.AddSeconds(5);
                totalData.AddRange(buffer.Take(count));
                if (buffer[count - 1] == 3)
                    break;
            }

            var data = totalData.ToArray();
            return _compiler.DecompileFromDevice(data, Math.Min(data.Length, DefaultBufferSize));
        }

        private static byte[] ToBytes(string text) => text.Select(c => (byte)c).ToArray();

        public bool ClearSocketBuffer()
        {
            if (_clientSocket == null || !_clientSocket.Connected)
                return true;

            try
            {
                var buffer = new byte[DefaultBufferSize];
                while (_clientSocket.Available > 0)
                {
                    _clientSocket.Receive(buffer);
                }
                return true;
            }
            catch (SocketException e)
            {
                LastError = e.Message;
                return false;
            }
        }

        public void Dispose()
        {
            DisposeSocket();
        }

        private void DisposeSocket()
        {
            if (_clientSocket != null)
            {
                try
                {
                    if (_clientSocket.Connected)
                        _clientSocket.Shutdown(SocketShutdown.Both);
                }
                catch (SocketException)
                {
                }
                _clientSocket.Close();
                _clientSocket = null;
            }
        }
    }
}

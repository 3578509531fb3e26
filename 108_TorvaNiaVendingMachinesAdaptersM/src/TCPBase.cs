using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using Eldatix.TorvaNia.VendingMachines.CrossCutting;

namespace TorvaNia.VendingMachines.Adapters.ModulaLift
{
    /// <summary>
    /// TCP connection to the Modula interface. Each command is one CR/LF line; the reply lines of the
    /// last command are kept in Responses.
    /// </summary>
    internal abstract class TCPBase
    {
        protected CommandBuilder _kb;
        protected abstract string GetName { get; }

        public string IPAddress { get; set; }
        public int? PortNo { get; set; } = default(int?);

        private Socket _socket;
        private List<string> _responses = new List<string>();
        private int _connectRetryMax = 1;

        public IEnumerable<string> Responses => _responses;

        public string ResponsesText => string.Join(" | ", _responses);

        /// <summary>
        /// Sends the command and reads its reply lines, waiting up to the timeout (ms, at least the
        /// first reply) while the checker does not see the reply complete.
        /// </summary>
        protected void SendInternal(string command, int timeout)
        {
            VendingMachinesEventSource.Log.Info($"{GetName}: processing command '{command.Trim()}' with timeout '{timeout}'");
            _connectRetryMax = 1;

            var response = SendToNet(command);
            if (!_kb.IsComplete(response) && timeout > 0)
            {
                response += Receive(timeout);
            }

            _responses = (response ?? string.Empty).Split(new[] { "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => x.Trim()).Where(x => !string.IsNullOrWhiteSpace(x)).ToList();
        }

        private string SendToNet(string command)
        {
            if (TCPConnect())
            {
                try
                {
                    _socket.Send(Encoding.UTF8.GetBytes(command));
                    return Receive(3000);
                }
                catch (SocketException)
                {
                    TCPDispose();
                    if (_connectRetryMax-- > 0)
                    {
                        return SendToNet(command);
                    }
                }
            }

            throw new Exception("TCP connection error");
        }

        private string Receive(int timeout)
        {
            var buffer = new byte[1024 * 2];
            var result = new StringBuilder();
            if (_socket == null)
            {
                return string.Empty;
            }
            var wait = Math.Max(timeout, 1) * 1000;
            while (_socket.Poll(wait, SelectMode.SelectRead))
            {
                var count = _socket.Receive(buffer);
                if (count == 0)
                {
                    TCPDispose();
                    return result.ToString();
                }
                result.Append(Encoding.UTF8.GetString(buffer, 0, count));
                if (result.ToString().EndsWith("\n"))
                {
                    break;
                }
                wait = 100 * 1000;
            }
            return result.ToString();
        }

        protected bool TCPConnect()
        {
            if (_socket != null && _socket.Connected)
            {
                return true;
            }

            if (string.IsNullOrWhiteSpace(IPAddress))
            {
                throw new Exception(GetName + ": IP address is not set. Check initialization flow.");
            }

            if (!PortNo.HasValue || PortNo <= 0)
            {
                throw new Exception(GetName + ": Port number is not valid.");
            }

            TCPDispose();

            try
            {
                _socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                var result = _socket.BeginConnect(System.Net.IPAddress.Parse(IPAddress), PortNo.Value, null, null);
                if (!result.AsyncWaitHandle.WaitOne(3000, true))
                {
                    TCPDispose();
                    return false;
                }
                _socket.EndConnect(result);
                return true;
            }
            catch (Exception ex)
            {
                VendingMachinesEventSource.Log.Failure(GetName + ": " + ex.Message);
                TCPDispose();
                return false;
            }
        }

        protected void TCPDispose()
        {
            if (_socket != null)
            {
                try
                {
                    if (_socket.Connected)
                    {
                        _socket.Shutdown(SocketShutdown.Both);
                    }
                }
                catch (SocketException)
                {
                }
                _socket.Close();
                _socket = null;
            }
        }
    }
}

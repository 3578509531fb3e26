using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using Eldatix.TorvaNia.VendingMachines.CrossCutting;

namespace TorvaNia.VendingMachines.Adapters
{
    /// <summary>
    /// TCP connection to a lift's line interface. Each command is one line; replies are kept line by
    /// line in TcpResponses until the next command that changes the location. The command builder
    /// tells when a reply is complete (ICommandResponseChecker or IResponseChecker).
    /// </summary>
    public abstract class TCPBase<TCommandBuilder> where TCommandBuilder : class
    {
        protected TCommandBuilder _kb;
        protected abstract string GetName { get; }

        public string IPAddress { get; set; }
        public int? PortNo { get; set; } = default(int?);

        private Socket _socket;
        private List<string> _responses = new List<string>();
        private readonly List<string> _pending = new List<string>();
        private int _connectRetryMax = 1;

        public IReadOnlyCollection<string> TcpResponses => _responses;

        public string ResponsesText => string.Join(" | ", _responses);

        protected bool HasResponse(string response)
        {
            var expected = response?.Trim();
            return _responses.Any(x => x == expected);
        }

        /// <summary>
        /// Sends the command and reads its reply. A command that does not change the location (alive)
        /// keeps the current replies: what it reads is added to them and also kept for the next
        /// GetActionResponse.
        /// </summary>
        protected void SendInternal(string command, int timeout, bool forceLocationChange = true)
        {
            VendingMachinesEventSource.Log.Info($"{GetName}: processing command '{command.Trim()}' with timeout '{timeout}'");
            _connectRetryMax = 1;

            var response = SendToNet(command);
            var retry = 3;
            while (!IsComplete(command, response) && retry-- > 0)
            {
                response += Receive(timeout);
            }

            var lines = Split(response);
            if (forceLocationChange)
            {
                _pending.Clear();
                _responses = lines;
            }
            else
            {
                _pending.AddRange(lines);
                _responses.AddRange(lines);
            }
        }

        /// <summary>
        /// Reads what the machine sent within the timeout (ms), with the replies kept by the last
        /// alive message.
        /// </summary>
        protected IReadOnlyCollection<string> GetActionResponse(int timeout)
        {
            if (!TCPConnect())
            {
                throw new Exception("TCP connection error");
            }

            var lines = new List<string>(_pending);
            _pending.Clear();
            lines.AddRange(Split(Receive(timeout)));
            if (lines.Any())
            {
                _responses = lines;
            }
            return lines;
        }

        private bool IsComplete(string command, string response)
        {
            return _kb is ICommandResponseChecker checker ? checker.IsComplete(command, response)
                : ((IResponseChecker)_kb).IsComplete(response);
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

        private static List<string> Split(string response)
        {
            return (response ?? string.Empty).Split(new[] { "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => x.Trim()).Where(x => !string.IsNullOrWhiteSpace(x)).ToList();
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

/*
 * Base for TCP-driven AutoCrib machines. SendInternal is the single entry point for a command: it
 * clears Responses, sends through an AutoCribTCPAgent created when a send first needs it, and
 * gathers more reply text in up to three waiting rounds when the first reply is not complete. It
 * then splits the text into trimmed lines stored in Responses. Derived classes must set _commands
 * and Responses, and IPAddress and PortNo must be set before the first send.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using Eldatix.TorvaNia.VendingMachines.CrossCutting;

namespace TorvaNia.VendingMachines.Adapters.AutoCrib
{
    public abstract class AutoCribTCPBase
    {
        protected AutoCribCommands _commands;
        protected readonly IAutoCribCommandResponseChecker _commandResponseChecker;
        protected AutoCribTCPAgent _tcp;
        protected abstract string GetName { get; }

        public MachineResponses Responses { get; internal set; }
        public string IPAddress { get; set; }
        public int? PortNo { get; set; } = default(int?);
        /// <summary>
        /// Number of resends allowed after a socket error; ResetState restores it to 1 for each
        /// command.
        /// </summary>
        protected int _connectRetryMax = 1;

        public AutoCribTCPBase(IAutoCribCommandResponseChecker commandResponseChecker)
        {
            _commandResponseChecker = commandResponseChecker;
        }

        protected string SendToNet(string command)
        {
            if (TCPConnect())
            {
                try
                {
                    // A null from the agent, meaning not connected, passes through as null.
                    var result = _tcp.Send(_commands.GetBytes(command));
                    return result?.Trim();
                }
                catch (SocketException)
                {
                    // One SocketException leads to one resend. A second failure within the same
                    // command falls through to the generic exception.
                    if(_connectRetryMax-- > 0)
                    {
                        return SendToNet(command);
                    }
                }
            }

            throw new Exception("TCP connection error");
        }


        protected void SendInternal(string command, int timeout = 0)
        {
            VendingMachinesEventSource.Log.Info($"Processing command: '{command}' with timeout '{timeout}'");

            ResetState();

            var response = SendToNet(command);

            string[] responses = null;

            // command done in the first step
            if (_commandResponseChecker.IsComplete(command, response))
            {
                responses = response?.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                Responses.Add(responses.Select(x => x.Trim()).Where(x => !string.IsNullOrWhiteSpace(x)).ToArray());

                return;
            }

            // command response is discontinues so cumulate them
            var retry = 3;

            do // wait at least for the first response
            {
                response = GetActionResponse(timeout, response);
                retry--;
            } while (!_commandResponseChecker.IsComplete(command, response) && retry > 0);

            responses = response?.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            Responses.Add(responses.Select(x => x.Trim()).Where(x => !string.IsNullOrWhiteSpace(x)).ToArray());

            DumpResponses(command);
        }

        protected string GetActionResponse(int timeout, string result)
        {
            if (TCPConnect())
            {
                return _tcp.GetResponse(timeout, result)?.Trim();
            }
            throw new Exception("TCP connection error");
        }

        public void DumpResponses(string command)
        {
            if (Responses == null || !Responses.HasData)
                return;

            VendingMachinesEventSource.Log.Info("Response for '" + command + "': " + string.Join(" | ", Responses.GetLines()));
        }

        /// <summary>
        /// Reuses an agent that is still connected. Otherwise it checks the address and port,
        /// throwing when either is missing or invalid, and replaces the agent with a fresh
        /// connection. It returns false if that connection fails, and callers turn that into "TCP
        /// connection error".
        /// </summary>
        protected bool TCPConnect()
        {
            if (_tcp != null && _tcp.IsConnected)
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

            _tcp = new AutoCribTCPAgent(_commandResponseChecker);

            // The value 3000 only selects the agent's bounded connect wait.
            return _tcp.Connect(IPAddress, PortNo.Value, 3000);
        }

        protected void ResetState()
        {
            _connectRetryMax = 1;

            Responses.Clear();
        }

        protected void TCPDispose()
        {
            if (_tcp != null)
            {
                _tcp.Dispose();
                _tcp = null;
            }
        }
    }

}

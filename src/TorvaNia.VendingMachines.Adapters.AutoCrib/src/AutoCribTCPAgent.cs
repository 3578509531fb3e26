/*
 * Wraps one IPv4 TCP socket to a device. Connect replaces any previous socket, Send writes one
 * encoded command and returns the first chunk read back, and GetResponse keeps polling and
 * appending more chunks. It stops when the injected checker reports the reply complete, the wait
 * budget runs out, or the peer closes. Send stores the command text that GetResponse checks
 * completeness against, so GetResponse is meant to follow Send. Connection failures come back as
 * return values and LastError rather than exceptions.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Eldatix.TorvaNia.VendingMachines.CrossCutting;

namespace TorvaNia.VendingMachines.Adapters.AutoCrib
{
    public class AutoCribTCPAgent: IDisposable
    {
        private Socket _clientSocket;
        /// <summary>
        /// Trimmed text of the last command sent; GetResponse passes it to the checker to decide
        /// whether the reply is complete.
        /// </summary>
        private string _command;
        private IAutoCribCommandResponseChecker _commandResponseChecker;


        public string LastError { get; private set; }

        public AutoCribTCPAgent(IAutoCribCommandResponseChecker commandResponseChecker)
        {
            _commandResponseChecker = commandResponseChecker;
        }

        /// <summary>
        /// Returns false when the address cannot be parsed or the connect fails or times out; in
        /// the exception cases the message goes to LastError.
        /// </summary>
        public bool Connect(string ipAddress, int portNo, int? connectTimeout = null)
        {
            try
            {
                DisposeSocket();

                var serverEndPoint = new IPEndPoint(IPAddress.Parse(ipAddress), portNo);

                _clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                // Without a timeout, the connect blocks until the system gives up. Any supplied
                // value selects a bounded wait of 1500 ms.
                if(!connectTimeout.HasValue)
                {
                    _clientSocket.Connect(serverEndPoint);
                }
                else
                {
                    var result = _clientSocket.BeginConnect(serverEndPoint, null, null);

                    // On timeout the method returns false without calling EndConnect or setting
                    // LastError.
                    var signalled = result.AsyncWaitHandle.WaitOne(1500, true);
                    if(!signalled)
                    {
                        return false;
                    }

                    _clientSocket.EndConnect(result);
                }
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
                return false;
            }

            return true;
        }

        public string Send(byte[] command)
        {
            if (command == null)
            {
                throw new Exception("AutoCribTCPAgent: commandText is not set.");
            }

            // Returns null instead of throwing when not connected; the caller trims with a null
            // check.
            if(_clientSocket == null || !_clientSocket.Connected)
            {
                return null;
            }

            // Trim drops the trailing CR added by the encoder.
            _command = Encoding.UTF8.GetString(command).Trim();

            var outputBuffer = new byte[1024 * 2];

            _clientSocket.Send(command);

            // A single blocking Receive waits for the first bytes and returns whatever arrived, up
            // to 2048 bytes, which may be only part of the reply.
            var resultCount = _clientSocket.Receive(outputBuffer);

            var result = DecompileFromDevice(outputBuffer, resultCount);

            VendingMachinesEventSource.Log.Info("Socket response: " + result);

            return result;
        }

        public string GetResponse(int timeout, string result)
        {
            if (_clientSocket == null || !_clientSocket.Connected)
            {
                return null;
            }

            var outputBuffer = new byte[1024 * 2];

            if (timeout < 1)
            {
                timeout = 1;
            }

            var pollInterval = 100;
            // Converts the timeout into a count of empty 100 ms polls: 2000 gives 20, and anything
            // under 100 ms gives 1, including 0, which is first raised to 1.
            var retryCount = timeout / pollInterval;
            if (retryCount == 0)
            {
                retryCount = 1;
            }

            while (true)
            {
                var resultCount = 0;

                // Poll takes microseconds, hence the factor of 1000.
                if (!_clientSocket.Poll(pollInterval * 1000, SelectMode.SelectRead))
                {
                    // The counter is not reset when data arrives, so it limits the total number of
                    // empty polls in the call. With 20, the loop ends on the 21st empty poll,
                    // after about 2.1 s of silence.
                    if (retryCount-- < 1)
                    {
                        break;
                    }

                    if (_clientSocket.Connected)
                    {
                        continue;
                    }
                    else
                    {
                        break;
                    }
                }

                resultCount = _clientSocket.Receive(outputBuffer);

                // Zero bytes from a readable socket means the peer closed the connection.
                if (resultCount == 0)
                {
                    break;
                }

                var text = DecompileFromDevice(outputBuffer, resultCount);

                result += text;
                VendingMachinesEventSource.Log.Info("Socket response: " + text + " (overall result: " + result + ")");

                // Completeness is judged on the whole accumulated text, since a reply code may be
                // split across chunks.
                if (_commandResponseChecker.IsComplete(_command, result))
                {
                    break;
                }
            }

            return result;
        }

        public bool IsConnected
        {
            get
            {
                return _clientSocket != null && _clientSocket.Connected;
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
                if (_clientSocket.Connected)
                {
                    _clientSocket.Shutdown(SocketShutdown.Both);
                }

                _clientSocket.Close();
                _clientSocket.Dispose();
                _clientSocket = null;
            }
        }

        private string DecompileFromDevice(byte[] response, int length)
        {
            return Encoding.UTF8.GetString(response, 0, length);
        }

        private void ClearSocketBuffer()
        {
            if (_clientSocket == null || !_clientSocket.Connected)
            {
                return;
            }

            try
            {
                _clientSocket.ReceiveTimeout = 1;
                var outputBuffer = new byte[1024 * 2];
                _clientSocket.Receive(outputBuffer);
            }
            catch (SocketException se)
            {
                LastError = se.Message;
            }
            finally
            {
                _clientSocket.ReceiveTimeout = 0;
            }
        }

    }
}

/*
 * Owns one IPv4 TCP socket to the module and exchanges protocol messages over it. Send and
 * SendAndWaitResponse compile a TbDataRoot with the ProtocolCompiler, discard unread bytes, write
 * the command and let the command's GetResponse read the reply through ReceiveData. ReceiveData
 * gathers chunks until one ends with byte 3. HandleReceivedDataAsync runs a separate loop that
 * deserializes incoming messages and passes them to a handler until the socket closes or the loop
 * is cancelled. Connect must run first, since it creates the socket and the cancellation source
 * that DisposeSocket cancels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

using Eldatix.TorvaNia.VendingMachines.CrossCutting;
using TorvaNia.VendingMachines.Adapters.LantarioTB300.Control;

namespace TorvaNia.VendingMachines.Adapters.LantarioTB300
{
    using Protocol;

    internal class TCPAgent : IDisposable
    {
        private const int DefaultBufferSize = 2048;

        /// <summary>
        /// Created per connection in Connect; cancelling it in DisposeSocket ends any
        /// HandleReceivedDataAsync loop linked to it.
        /// </summary>
        private CancellationTokenSource _cts;
        private Socket _clientSocket;
        private ProtocolCompiler _protocol;

        public TCPAgent(ProtocolCompiler protocol)
        {
            _protocol = protocol;
        }

        public string Address { get; private set; }

        public int Port { get; private set; }

        /// <summary>
        /// Set from exception messages in Connect and ClearSocketBuffer; a connect timeout returns
        /// false without updating it.
        /// </summary>
        public string LastError { get; private set; }

        /// <summary>
        /// Establishes connection on TCP/IP level
        /// </summary>
        /// <returns>True if connection is successful; false - otherwise</returns>
        public bool Connect(string ipAddress, int portNo, int? connectTimeout = null)
        {
            try
            {
                // Any earlier socket is shut down first, so one agent holds at most one
                // connection.
                DisposeSocket();
                _cts = new CancellationTokenSource();

                Address = ipAddress;
                Port = portNo;
                // IPAddress.Parse throws on malformed text, and the catch turns that into false
                // with LastError set.
                var serverEndPoint = new IPEndPoint(IPAddress.Parse(Address), Port);

                _clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                if (connectTimeout == null)
                {
                    _clientSocket.Connect(serverEndPoint);
                }
                else
                {
                    // With a timeout, the async connect is awaited for connectTimeout ms. On
                    // expiry the method returns false and the unconnected socket stays in
                    // _clientSocket, so Send then returns null.
                    var connectResult = _clientSocket.BeginConnect(serverEndPoint, null, null);
                    if (!connectResult.AsyncWaitHandle.WaitOne(connectTimeout.Value, true))
                    {
                        return false;
                    }

                    // EndConnect rethrows a refused or failed connection, which the catch reports
                    // as false.
                    _clientSocket.EndConnect(connectResult);
                }
            }
            catch (Exception e)
            {
                LastError = e.Message;
                return false;
            }

            return true;
        }

        public TbDataRoot Send(TbDataRoot command)
        {
            if (command == null)
            {
                throw new Exception("TCPAgent: commandText is not set.");
            }

            // Compiling happens before the connection check, so a command that fails to compile
            // throws even while disconnected; a closed socket gives null.
            var bytarr = _protocol.Compile(command);

            if (_clientSocket == null || !_clientSocket.Connected)
            {
                return null;
            }

            // Stale bytes are discarded so the reply is not mixed with earlier unread data; the
            // result of the flush is not checked.
            ClearSocketBuffer();

            _clientSocket.Send(bytarr);
            // GetResponse receives ReceiveData as its reader, and the response is logged before it
            // is returned.
            var response = command.GetResponse(_clientSocket, _protocol, ReceiveData);
            LogResponse(response);

            return response;
        }

        public TbDataRoot SendAndWaitResponse(TbDataRoot command, int timeout)
        {
            if (command == null)
            {
                throw new Exception("TCPAgent: commandText is not set.");
            }

            var bytarr = _protocol.Compile(command);

            if (_clientSocket == null || !_clientSocket.Connected)
            {
                return null;
            }

            ClearSocketBuffer();

            _clientSocket.Send(bytarr);

            // se is captured by the reader lambda, so each failing read is logged with its socket
            // error; unlike Send, the final response is not logged.
            var se = SocketError.Success;
            var response = command.GetResponse(_clientSocket, _protocol, () =>
            {
                var d = ReceiveData(SocketFlags.None, out se);
                if (se != SocketError.Success)
                {
                    LogResponse(null, se);
                }

                return d;
            }, timeout);
            return response;
        }

        private TbDataRoot[] ReceiveResponse(out SocketError errorCode)
        {
            var receivedData = ReceiveData(SocketFlags.None, out errorCode);
            // Returns null for no data, a socket error or data that TryDeserializeData cannot
            // parse; errorCode lets the caller tell a socket error apart from the others.
            if (receivedData != null && receivedData.Any() && receivedData.TryDeserializeData(_protocol, out var data))
            {
                return data;
            }

            return null;
        }

        public async Task HandleReceivedDataAsync(Action<TbDataRoot[]> handler, CancellationToken token)
        {
            handler = handler ?? throw new ArgumentNullException(nameof(handler));

            // The linked source stops the loop on either the connection's own cancellation or the
            // caller's token.
            var cts = CancellationTokenSource.CreateLinkedTokenSource(_cts.Token, token);
            while (!cts.IsCancellationRequested && _clientSocket.Connected)
            {
                if (_clientSocket.Available == 0)
                {
                    // Readable with nothing available means the peer closed the connection, which
                    // ends the loop.
                    if (_clientSocket.Poll(0, SelectMode.SelectRead) && _clientSocket.Available == 0)
                    {
                        break;
                    }
                }
                else
                {
                    var receivedData = ReceiveResponse(out var errorCode);
                    if (receivedData != null)
                    {
                        handler(receivedData);
                        // After a handled message the loop reads again at once, skipping the 50 ms
                        // delay.
                        continue;
                    }

                    // Data that cannot be parsed, with no socket error, is dropped and the loop
                    // continues.
                    if (errorCode != SocketError.Success)
                    {
                        LogResponse(null, errorCode);
                        break;
                    }
                }

                await Task.Delay(50);
            }
        }

        /// <summary>
        /// Parse failures are logged and turned into null instead of being thrown.
        /// </summary>
        private TbDataRoot[] DeserializeData(byte[] data)
        {
            try
            {
                return _protocol.Decompile<TbDataRoot>(data);
            }
            catch (Exception exception)
            {
                VendingMachinesEventSource.Log.Info($"LantarioTB300Adapter TCP: unable to parse received data:{Environment.NewLine}{exception}");
            }

            return null;
        }

        private byte[] ReceiveData()
        {
            return ReceiveData(SocketFlags.None, out _);
        }

        private byte[] ReceiveData(SocketFlags socketFlags, out SocketError errorCode)
        {
            errorCode = SocketError.Success;
            var totalData = new List<byte[]>();
            var receivedData = new byte[DefaultBufferSize];
            var receivedBytesCount = 0;
            // The first bytes must arrive within 10 s; after each non-empty chunk the window is
            // reset to 5 s.
            var timeoutForReceiving = DateTimeOffset.UtcNow.AddSeconds(10);
            while (true)
            {
                if (_clientSocket.Available == 0)
                {
                    // Connected and not readable means no data yet, so the loop waits 10 ms and
                    // retries. Not connected, or readable with nothing available after the peer
                    // closed, gives null.
                    if (_clientSocket.Connected && !_clientSocket.Poll(0, SelectMode.SelectRead))
                    {
                        if (DateTimeOffset.UtcNow > timeoutForReceiving)
                        {
                            return null;
                        }

                        Thread.Sleep(10);
                        continue;
                    }

                    return null;
                }

                // Reads at most 2048 bytes per call into the reused buffer, so each chunk is
                // copied out before the next read overwrites it.
                receivedBytesCount = _clientSocket.Receive(receivedData, 0, DefaultBufferSize, socketFlags, out errorCode);
                if (errorCode != SocketError.Success)
                {
                    return null;
                }

                if (receivedBytesCount != 0)
                {
                    timeoutForReceiving = DateTimeOffset.UtcNow.AddSeconds(5);
                    var tempReceivedData = new byte[receivedBytesCount];
                    Array.Copy(receivedData, tempReceivedData, receivedBytesCount);
                    totalData.Add(tempReceivedData);
                }

                // The message ends when the last byte of the chunk just read is 3. For example,
                // chunks of 2048 and 300 bytes, the second ending in 3, give a 2348-byte result
                // logged as "2348 (2048,300)".
                if (receivedData[receivedBytesCount - 1] == 3)
                {
                    break;
                }
            }

            var result = totalData.SelectMany(x => x).ToArray();

            VendingMachinesEventSource.Log.Info($"LantarioTB300Adapter TCP: received {result.Length} ({string.Join(",", totalData.Select(x => x.Length))}) bytes.");
            return result;
        }

        public bool ClearSocketBuffer()
        {
            if (_clientSocket == null || !_clientSocket.Connected)
            {
                return true;
            }

            // The caller's receive timeout is saved and restored in finally, because the 1 ms
            // value is only for draining.
            var timeout = _clientSocket.ReceiveTimeout;
            try
            {
                _clientSocket.ReceiveTimeout = 1;
                var receiveBuffer = new byte[DefaultBufferSize];
                var bytesRead = DefaultBufferSize;
                // Reads repeat while each one fills the whole buffer; a shorter read, including 0
                // on a closed connection, ends the drain. If nothing is pending, the 1 ms timeout
                // raises a SocketException, reported as false with LastError set.
                while (bytesRead == DefaultBufferSize)
                {
                    bytesRead = _clientSocket.Receive(receiveBuffer);
                }

                return true;
            }
            catch (SocketException e)
            {
                LastError = e.Message;
                return false;
            }
            finally
            {
                if (_clientSocket != null)
                {
                    _clientSocket.ReceiveTimeout = timeout;
                }
            }
        }

        public void Dispose()
        {
            DisposeSocket();
        }

        /// <summary>
        /// Close connection (if any), free all socket resources
        /// </summary>
        private void DisposeSocket()
        {
            // Cancelling first signals the receive loops before the socket they poll is closed.
            if (_cts != null)
            {
                _cts.Cancel();
                _cts = null;
            }

            if (_clientSocket != null)
            {
                // Shutdown is called only while connected; Close and Dispose run either way.
                if (_clientSocket.Connected)
                {
                    _clientSocket.Shutdown(SocketShutdown.Both);
                }

                _clientSocket.Close();
                _clientSocket.Dispose();
                _clientSocket = null;
                // Address and Port are reset only when a socket existed.
                Address = null;
                Port = 0;
            }
        }

        /// <summary>
        /// Writes one log line: the answer code for an AnswerResponseContent, the response type for
        /// any other response, the socket error when there is no response, or otherwise a no-data
        /// note.
        /// </summary>
        private void LogResponse(TbDataRoot response, SocketError se = SocketError.Success)
        {
            var addData = string.Empty;
            if (se != SocketError.Success)
            {
                addData = $" (sockerError: {se})";
            }

            if (response?.Content is AnswerResponseContent arc)
            {
                VendingMachinesEventSource.Log.Info($"LantarioTB300Adapter TCP: received command response code '{arc.Answer}'{addData}");
            }
            else if (response != null)
            {
                VendingMachinesEventSource.Log.Info($"LantarioTB300Adapter TCP: received command response type '{response.Type.Value}'{addData}");
            }
            else if (se != SocketError.Success)
            {
                VendingMachinesEventSource.Log.Info($"LantarioTB300Adapter TCP: socket error observed: {se}");
            }
            else
            {
                VendingMachinesEventSource.Log.Info("LantarioTB300Adapter TCP: no response data available");
            }
        }
    }
}

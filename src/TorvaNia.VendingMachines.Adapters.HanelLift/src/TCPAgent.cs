namespace TorvaNia.VendingMachines.Adapters.HanelLift
{
    using System;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;

    using Eldatix.TorvaNia.VendingMachines.CrossCutting;

    /// <summary>
    /// Blocking TCP client for one lift connection. Replies are decoded as UTF-8, and completion is
    /// judged by the supplied response checker.
    /// </summary>
    public class TCPAgent : IDisposable
    {
        // ReSharper disable once InconsistentNaming
        private const int DefaultBufferSize = 2048;

        // ReSharper disable once InconsistentNaming
        private const int ReceiveTimeout = 180000;

        private IResponseChecker _ResponseChecker;

        private Socket _clientSocket;

        public string LastError { get; private set; }

        public TCPAgent(IResponseChecker commandResponseChecker)
        {
            this._ResponseChecker = commandResponseChecker;
        }

        /// <summary>
        /// Returns false instead of throwing. Only a caught exception sets LastError; a timed-out
        /// wait leaves it unchanged.
        /// </summary>
        public bool Connect(string ipAddress, int portNo, int? connectTimeout = null)
        {
            try
            {
                // In case if there is an open socket, it should be closed
                this.DisposeSocket();

                var endPoint = new IPEndPoint(IPAddress.Parse(ipAddress), portNo);
                this._clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                // ReceiveTimeout is in milliseconds, so a blocking Receive waits up to 180 s
                // before throwing SocketException.
                this._clientSocket.ReceiveTimeout = ReceiveTimeout;

                if (connectTimeout == null)
                {
                    this._clientSocket.Connect(endPoint);
                }
                else
                {
                    var asyncResult = this._clientSocket.BeginConnect(endPoint, null, null);
                    var wait = asyncResult.AsyncWaitHandle.WaitOne(connectTimeout.Value, true);
                    if (!wait)
                    {
                        return false;
                    }

                    this._clientSocket.EndConnect(asyncResult);
                }
            }
            catch (Exception ex)
            {
                this.LastError = ex.Message;
                return false;
            }

            return true;
        }

        /// <summary>
        /// With timeout &lt;= 0, a single Receive of up to 2048 bytes is returned, whatever arrived
        /// in that read. Otherwise chunks are collected until the checker accepts them.
        /// </summary>
        public string Send(string command, int timeout = 0)
        {
            return this.Send(Encoding.UTF8.GetBytes(command), timeout);
        }

        public string Send(byte[] command, int timeout = 0)
        {
            this.Send(command);

            if (timeout <= 0)
            {
                var buffer = new byte[DefaultBufferSize];
                var size = this._clientSocket.Receive(buffer);
                var response = this.DecompileFromDevice(buffer, size);
                VendingMachinesEventSource.Log.Info("Hanel: socket response: " + response.Trim());
                return response;
            }

            return this.GetResponse(timeout, string.Empty);
        }

        public void Send(byte[] command)
        {
            if (command == null)
            {
                throw new ArgumentException("TCPAgent: commandText is not set.");
            }

            if (this._clientSocket == null || !this._clientSocket.Connected)
            {
                throw new InvalidOperationException("TCPAgent: disconnected.");
            }

            this._clientSocket.Send(command);

            // Checking again after sending reports a peer that already closed the connection now,
            // not on the next read.
            if (!this.IsConnected)
            {
                throw new InvalidOperationException("TCPAgent: disconnected.");
            }
        }

        /// <summary>
        /// Appends received chunks to result until the checker accepts the text or the idle budget
        /// runs out. A null result is treated as empty by concatenation. Returns null when not
        /// connected.
        /// </summary>
        public string GetResponse(int timeout, string result)
        {
            if (this._clientSocket == null || !this._clientSocket.Connected)
            {
                return null;
            }

            // Set buffer
            var buffer = new byte[DefaultBufferSize];

            // Check timeout
            if (timeout < 1)
            {
                timeout = 1;
            }

            // Define size of the one waiting loop depending on speficied timeout
            // And whole loops in overall operation timeout
            var waitPerLoop = timeout < 1000 ? timeout : 1000;
            // Example: timeout 2500 gives 1000 ms polls and loops 2, allowing three silent polls
            // (about 3 s). loops is not reset when data arrives, so this budget covers the whole
            // call.
            var loops = timeout / waitPerLoop;
            if (loops == 0)
            {
                loops = 1;
            }

            // Start loop and wait for response
            while (true)
            {
                // Check if data have been received from device with specified timeout
                // If no think than disconnect, this way we can avoid infinity loop if lift left communication
                if (!this._clientSocket.Poll(waitPerLoop * 1000, SelectMode.SelectRead))
                {
                    // It can take some time before lift start sending any info telegrams
                    // Initial timeout is specified for operation without any intermediate data
                    // If lift already started replying result will be not empty
                    // After lift stop replying there should be prompt
                    // Each intermediate telegram is waiting for same timeout
                    if (loops-- >= 1)
                    {
                        // A dropped connection ends the wait at once, even if polls remain.
                        if (this._clientSocket.Connected)
                        {
                            continue;
                        }
                    }

                    VendingMachinesEventSource.Log.Info($"Hanel: no socket response within timeout {timeout} ms");
                    break;
                }

                // Read what has been returned
                var size = this._clientSocket.Receive(buffer);
                // A read of 0 bytes, when the peer has closed, adds an empty string.
                var response = this.DecompileFromDevice(buffer, size);
                result += response;
                VendingMachinesEventSource.Log.Info("Hanel: socket response: " + response.Trim() + " (overall result: " + result.Trim() + ")");
                if (size == 0)
                {
                    break;
                }

                // Completion is tested on the accumulated text, so a telegram split across reads
                // is checked as a whole.
                if (this._ResponseChecker.IsComplete(result))
                {
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// This function waits for data forever and for each chunk of data calls specified handler, until operation
        /// is cancelled with specified token. There are two factors that can prevent handler being called:
        /// 1) There is no connection
        /// 2) Poll with timeout has returned false 
        /// </summary>
        /// <param name="handler">Callback that consumes data fragments</param>
        /// <param name="token">Token to cancel this operation</param>
        /// <param name="timeout">Timeout to wait for additional data within single operation (lift action)</param>
        /// <returns>Async task</returns>
        public async Task HandleResponseAsync(Action<string> handler, CancellationToken token, int timeout)
        {
            if (handler == null)
            {
                throw new ArgumentNullException(nameof(handler));
            }

            // Cancellation is checked only between chunks. A GetResponse already waiting runs
            // until its own timeout.
            while (!token.IsCancellationRequested && this._clientSocket.Connected)
            {
                // Idle check every 50 ms. Poll(0) returns at once and does not block.
                if (this._clientSocket.Available == 0)
                {
                    if (this._clientSocket.Poll(0, SelectMode.SelectRead))
                    {
                        // Connection closed by other party
                        break;
                    }

                    await Task.Delay(50);

                    continue;
                }

                // A null seed starts a fresh result for each chunk, so the handler receives each
                // completed reply separately.
                var response = this.GetResponse(timeout, null);
                if (response == null)
                {
                    await Task.Delay(50);
                    continue;
                }

                handler(response);
            }
        }

        public bool IsConnected
        {
            get
            {
                if (this._clientSocket == null)
                {
                    return false;
                }

                // Poll waits up to 1 ms (the argument is in microseconds). Readable with no data
                // available means the peer has closed.
                var part1 = this._clientSocket.Poll(1000, SelectMode.SelectRead);
                var part2 = this._clientSocket.Available == 0;
                if ((part1 && part2) || !this._clientSocket.Connected)
                {
                    return false;
                }

                return true;
            }
        }

        public void Dispose()
        {
            this.DisposeSocket();
        }

        /// <summary>
        /// Shutdown throws on an unconnected socket, so it is only attempted when connected. The
        /// field is cleared so that Connect and IsConnected see no socket.
        /// </summary>
        private void DisposeSocket()
        {
            if (this._clientSocket != null)
            {
                if (this._clientSocket.Connected)
                {
                    this._clientSocket.Shutdown(SocketShutdown.Both);
                }

                this._clientSocket.Close();
                this._clientSocket.Dispose();
                this._clientSocket = null;
            }
        }

        private string DecompileFromDevice(byte[] response, int length)
        {
            return Encoding.UTF8.GetString(response, 0, length);
        }

        /// <summary>
        /// Discards up to 2048 pending bytes by reading with a 1 ms timeout. The timeout exception
        /// is stored in LastError, and the normal 180 s timeout is restored.
        /// </summary>
        private void ClearSocketBuffer()
        {
            if (this._clientSocket == null || !this._clientSocket.Connected)
            {
                return;
            }

            try
            {
                this._clientSocket.ReceiveTimeout = 1;
                this._clientSocket.Receive(new byte[DefaultBufferSize]);
            }
            catch (SocketException ex)
            {
                this.LastError = ex.Message;
            }
            finally
            {
                if (this._clientSocket != null)
                {
                    this._clientSocket.ReceiveTimeout = ReceiveTimeout;
                }
            }
        }
    }
}

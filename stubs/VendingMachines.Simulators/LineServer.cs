// Stand-in for the vending devices (not the real devices): base of the TCP device simulators.
namespace VendingMachines.Simulators
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// TCP server on 127.0.0.1 reading terminated text lines; each line is answered by the device logic.
    /// </summary>
    public abstract class LineServer : IDisposable
    {
        private readonly TcpListener _listener;
        private readonly CancellationTokenSource _stop = new CancellationTokenSource();
        private readonly List<TcpClient> _clients = new List<TcpClient>();
        private readonly List<Writer> _writers = new List<Writer>();
        private readonly char _terminator;

        protected LineServer(int port, char terminator)
        {
            _terminator = terminator;
            _listener = new TcpListener(IPAddress.Loopback, port);
        }

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        /// <summary>
        /// Every line received, in order (safe to read while clients send).
        /// </summary>
        public ConcurrentQueue<string> Received { get; } = new ConcurrentQueue<string>();

        public LineServer Start()
        {
            _listener.Start();
            Task.Run(AcceptAsync);
            return this;
        }

        private async Task AcceptAsync()
        {
            while (!_stop.IsCancellationRequested)
            {
                TcpClient client;
                try
                {
                    client = await _listener.AcceptTcpClientAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    return;
                }

                lock (_clients)
                {
                    _clients.Add(client);
                }
                var _ = Task.Run(() => Serve(client));
            }
        }

        private void Serve(TcpClient client)
        {
            var stream = client.GetStream();
            var writer = new Writer(stream);
            var buffer = new byte[4096];
            var pending = new StringBuilder();
            lock (_writers)
            {
                _writers.Add(writer);
            }
            try
            {
                OnConnected(writer);
                int count;
                while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    pending.Append(Encoding.UTF8.GetString(buffer, 0, count));
                    int end;
                    while ((end = pending.ToString().IndexOf(_terminator)) >= 0)
                    {
                        var line = pending.ToString(0, end).Trim('\r', '\n');
                        pending.Remove(0, end + 1);
                        if (line.Length == 0)
                        {
                            continue;
                        }

                        Received.Enqueue(line);
                        OnLine(line, writer);
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                lock (_writers)
                {
                    _writers.Remove(writer);
                }
                client.Close();
            }
        }

        /// <summary>
        /// Called when a client connects, before its first line is read (a device that reports on its own).
        /// </summary>
        protected virtual void OnConnected(Writer writer)
        {
        }

        protected abstract void OnLine(string line, Writer writer);

        /// <summary>
        /// Writes the text to every connected client.
        /// </summary>
        protected void WriteToAll(string text)
        {
            Writer[] writers;
            lock (_writers)
            {
                writers = _writers.ToArray();
            }
            foreach (var writer in writers)
            {
                writer.Write(text);
            }
        }

        /// <summary>
        /// Runs the action after the delay, off the reading thread (a device answering later).
        /// </summary>
        protected void Later(int delayMs, Action action)
        {
            Task.Delay(delayMs, _stop.Token).ContinueWith(t => { if (!t.IsCanceled) action(); });
        }

        public void Dispose()
        {
            _stop.Cancel();
            _listener.Stop();
            lock (_clients)
            {
                _clients.ForEach(x => x.Close());
            }
        }

        /// <summary>
        /// Writes whole replies, one write per reply.
        /// </summary>
        public class Writer
        {
            private readonly NetworkStream _stream;

            public Writer(NetworkStream stream)
            {
                _stream = stream;
            }

            public void Write(string text)
            {
                var bytes = Encoding.UTF8.GetBytes(text);
                lock (this)
                {
                    try
                    {
                        _stream.Write(bytes, 0, bytes.Length);
                        _stream.Flush();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
    }
}

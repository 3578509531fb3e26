namespace TorvaNia.VendingMachines.Adapters.HanelLift.ControlSocket
{
    using System;
    using System.Collections.Concurrent;
    using System.Diagnostics.Tracing;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using Telegrams;

    /// <summary>
    /// The control socket of one lift controller: sends request telegrams and, on a listener task,
    /// reads the status, information and response telegrams and hands each to the registrations of
    /// its lift and access point.
    /// </summary>
    internal class ControlEventHandler : IDisposable
    {
        private const int ListenerReadTimeout = 1000;

        private readonly object _sync = new object();
        private readonly ConcurrentDictionary<ControlSocketRegistration, byte> _registrations = new ConcurrentDictionary<ControlSocketRegistration, byte>();
        private TCPAgent _agent;
        private CancellationTokenSource _listenerTokenSource;
        private bool _listenerStopped;

        public ControlEventHandler(string ipAddress, int portNo)
        {
            this.IPAddress = ipAddress;
            this.PortNo = portNo;
        }

        public string IPAddress { get; }

        public int PortNo { get; }

        public TelegramBuilder TelegramBuilder { get; } = new TelegramBuilder();

        public ControlStates States { get; } = new ControlStates();

        public bool HasRegistrations => !this._registrations.IsEmpty;

        public void Add(ControlSocketRegistration registration) => this._registrations[registration] = 0;

        public void Remove(ControlSocketRegistration registration) => this._registrations.TryRemove(registration, out _);

        /// <summary>
        /// Sends the telegram, connecting (and starting the listener) first when needed.
        /// </summary>
        /// <exception cref="ControlSocketException">The controller cannot be reached.</exception>
        public void Send(string telegram)
        {
            lock (this._sync)
            {
                try
                {
                    this.EnsureConnected();
                    this._agent.Send(Encoding.UTF8.GetBytes(telegram));
                }
                catch (ControlSocketException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    this.DisposeAgent();
                    throw new ControlSocketException($"Control socket {this.IPAddress}:{this.PortNo}: {ex.Message}", ex);
                }
            }
        }

        public void StopEventListener()
        {
            lock (this._sync)
            {
                this._listenerStopped = true;
                this.DisposeAgent();
            }
        }

        public void StartEventListener()
        {
            lock (this._sync)
            {
                this._listenerStopped = false;
            }
        }

        private void EnsureConnected()
        {
            if (this._listenerStopped)
            {
                throw new ControlSocketException($"Control socket {this.IPAddress}:{this.PortNo}: event listener is stopped");
            }

            if (this._agent != null && this._agent.IsConnected)
            {
                return;
            }

            this.DisposeAgent();
            var agent = new TCPAgent(this.TelegramBuilder);
            if (!agent.Connect(this.IPAddress, this.PortNo, 3000))
            {
                agent.Dispose();
                throw new ControlSocketException($"Control socket {this.IPAddress}:{this.PortNo}: cannot connect ({agent.LastError})");
            }

            ControlSocketHandler.Log(EventLevel.Informational, $"Control socket {this.IPAddress}:{this.PortNo} connected");
            this._agent = agent;
            this._listenerTokenSource = new CancellationTokenSource();
            var token = this._listenerTokenSource.Token;
            Task.Run(() => this.ListenAsync(agent, token));
        }

        private async Task ListenAsync(TCPAgent agent, CancellationToken token)
        {
            try
            {
                await agent.HandleResponseAsync(this.OnReceived, token, ListenerReadTimeout).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                if (!token.IsCancellationRequested)
                {
                    ControlSocketHandler.Log(EventLevel.Warning, $"Control socket {this.IPAddress}:{this.PortNo} listener stopped: {ex.Message}");
                }
            }
        }

        private void OnReceived(string data)
        {
            foreach (var line in data.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries).Where(x => !string.IsNullOrWhiteSpace(x)))
            {
                Telegram telegram;
                try
                {
                    telegram = Telegram.Parse(line);
                }
                catch (Exception ex)
                {
                    ControlSocketHandler.Log(EventLevel.Warning, $"Control socket {this.IPAddress}:{this.PortNo}: invalid telegram '{line.Trim()}': {ex.Message}");
                    continue;
                }

                if (telegram is TelegramInfo info)
                {
                    this.States.GetOrAdd(info.LiftNo, info.AccessPoint).LastEvent = info;
                }

                var args = new ControlEventArgs(telegram);
                foreach (var registration in this._registrations.Keys.Where(x => x.Matches(telegram)))
                {
                    registration.Handler?.Invoke(this, args);
                }
            }
        }

        private void DisposeAgent()
        {
            this._listenerTokenSource?.Cancel();
            this._listenerTokenSource = null;
            this._agent?.Dispose();
            this._agent = null;
        }

        public void Dispose()
        {
            lock (this._sync)
            {
                this.DisposeAgent();
            }
        }
    }
}

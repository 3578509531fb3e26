using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.TorvaNia.VendingMachines.CrossCutting;
using TorvaNia.VendingMachines.Adapters.LantarioTB300.Protocol;

namespace TorvaNia.VendingMachines.Adapters.LantarioTB300.ControlSocket
{
    /// <summary>
    /// Keeps one listening connection per TB control ("ip:port") for the messages it sends on its
    /// own, hands each to every cabinet registered there, and gives one lock per control for the
    /// request/answer exchanges.
    /// </summary>
    internal class ControlSocketHandler
    {
        private readonly ConcurrentDictionary<string, ConcurrentDictionary<ControlSocketRegistration, byte>> _registrations =
            new ConcurrentDictionary<string, ConcurrentDictionary<ControlSocketRegistration, byte>>();
        private readonly ConcurrentDictionary<string, CancellationTokenSource> _listeners = new ConcurrentDictionary<string, CancellationTokenSource>();
        private readonly ConcurrentDictionary<string, object> _locks = new ConcurrentDictionary<string, object>();

        public static ControlSocketHandler Instance { get; } = new ControlSocketHandler();

        public ControlMonitorState State { get; } = new ControlMonitorState();

        internal static string GetSocketId(string ipAddress, int portNo) => $"{ipAddress}:{portNo}";

        public ControlSocketRegistration Register(string ipAddress, int portNo, long serialNo, EventHandler<ControlEventArgs> handler)
        {
            var registration = new ControlSocketRegistration(ipAddress, portNo, serialNo, handler);
            var registrations = _registrations.GetOrAdd(registration.SocketId, _ => new ConcurrentDictionary<ControlSocketRegistration, byte>());
            registrations[registration] = 0;
            UpdateCabinetsCount();

            var cts = new CancellationTokenSource();
            if (_listeners.TryAdd(registration.SocketId, cts))
            {
                Task.Run(() => ListenAsync(ipAddress, portNo, registrations, cts.Token));
            }
            return registration;
        }

        /// <summary>
        /// Null is ignored. The connection ends with the last registration of its control.
        /// </summary>
        public void Unregister(ControlSocketRegistration registration)
        {
            if (registration == null || !_registrations.TryGetValue(registration.SocketId, out var registrations))
                return;

            registrations.TryRemove(registration, out _);
            UpdateCabinetsCount();
            if (registrations.IsEmpty && _listeners.TryRemove(registration.SocketId, out var cts))
            {
                cts.Cancel();
            }
        }

        public object RetrieveLock(string ipAddress, int portNo)
        {
            return _locks.GetOrAdd(GetSocketId(ipAddress, portNo), _ => new object());
        }

        private void UpdateCabinetsCount()
        {
            State.CabinetsCount = _registrations.Values.SelectMany(x => x.Keys).Select(x => x.SerialNo).Distinct().Count();
        }

        private async Task ListenAsync(string ipAddress, int portNo, ConcurrentDictionary<ControlSocketRegistration, byte> registrations, CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                using (var agent = new TCPAgent(new ProtocolCompiler()))
                {
                    if (agent.Connect(ipAddress, portNo, 3000))
                    {
                        VendingMachinesEventSource.Log.Info($"TB control socket {ipAddress}:{portNo} connected");
                        try
                        {
                            await agent.HandleReceivedDataAsync(data => Dispatch(data, registrations), token).ConfigureAwait(false);
                        }
                        catch (Exception ex)
                        {
                            VendingMachinesEventSource.Log.Warning($"TB control socket {ipAddress}:{portNo} listener stopped: {ex.Message}");
                        }
                    }
                }

                try
                {
                    await Task.Delay(3000, token).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                }
            }
        }

        private void Dispatch(TbDataRoot[] data, ConcurrentDictionary<ControlSocketRegistration, byte> registrations)
        {
            foreach (var root in data.Where(x => x?.Content != null))
            {
                if (root.Content is StateResponseContent)
                {
                    State.Data = root;
                }

                var args = new ControlEventArgs { Data = root.Content };
                foreach (var registration in registrations.Keys)
                {
                    try
                    {
                        registration.Handler?.Invoke(this, args);
                    }
                    catch (Exception ex)
                    {
                        VendingMachinesEventSource.Log.Failure($"TB control event handler failed: {ex}");
                    }
                }
            }
        }
    }
}

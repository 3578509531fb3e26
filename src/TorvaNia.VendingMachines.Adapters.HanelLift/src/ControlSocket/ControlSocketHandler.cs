namespace TorvaNia.VendingMachines.Adapters.HanelLift.ControlSocket
{
    using System;
    using System.Collections.Concurrent;
    using System.Diagnostics.Tracing;

    /// <summary>
    /// Keeps one control socket per lift controller ("ip:port"), shared by all lifts and access points
    /// registered on it, with one lock per socket for the request/answer exchanges.
    /// </summary>
    internal class ControlSocketHandler
    {
        private readonly ConcurrentDictionary<string, ControlEventHandler> _handlers = new ConcurrentDictionary<string, ControlEventHandler>();
        private readonly ConcurrentDictionary<string, object> _locks = new ConcurrentDictionary<string, object>();

        public static ControlSocketHandler Instance { get; } = new ControlSocketHandler();

        /// <summary>
        /// Receives the log output of the control sockets.
        /// </summary>
        public static Action<EventLevel, string> Logger { get; set; }

        internal static void Log(EventLevel level, string message) => Logger?.Invoke(level, message);

        public ControlSocketRegistration Register(string ipAddress, int portNo, string liftNo, short accessPointNo, EventHandler<ControlEventArgs> handler)
        {
            var registration = new ControlSocketRegistration(ipAddress, portNo, liftNo, accessPointNo, handler);
            this.GetOrAddHandler(registration).Add(registration);
            return registration;
        }

        /// <summary>
        /// Removes the registration; the socket is closed when its last registration goes. Null is ignored.
        /// </summary>
        public void Unregister(ControlSocketRegistration registration)
        {
            if (registration == null || !this._handlers.TryGetValue(registration.SocketId, out var handler))
            {
                return;
            }

            handler.Remove(registration);
            if (!handler.HasRegistrations && this._handlers.TryRemove(registration.SocketId, out _))
            {
                handler.Dispose();
            }
        }

        public ControlEventHandler GetOrAddHandler(ControlSocketRegistration registration)
        {
            return this._handlers.GetOrAdd(registration.SocketId, _ => new ControlEventHandler(registration.IPAddress, registration.PortNo));
        }

        public object RetrieveLock(string socketId)
        {
            return this._locks.GetOrAdd(socketId ?? string.Empty, _ => new object());
        }
    }
}

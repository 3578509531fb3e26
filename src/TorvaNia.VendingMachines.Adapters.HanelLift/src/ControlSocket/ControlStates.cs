namespace TorvaNia.VendingMachines.Adapters.HanelLift.ControlSocket
{
    using System.Collections.Concurrent;
    using Telegrams;

    /// <summary>
    /// Last known state of one lift access point.
    /// </summary>
    internal class ControlState
    {
        /// <summary>
        /// Last information telegram (prompt) the lift sent for this access point.
        /// </summary>
        public TelegramInfo LastEvent { get; set; }
    }

    /// <summary>
    /// States of the access points served by one control socket, by lift number and access point.
    /// </summary>
    internal class ControlStates
    {
        private readonly ConcurrentDictionary<string, ControlState> _states = new ConcurrentDictionary<string, ControlState>();

        public static string NormalizeLiftNo(string liftNo)
        {
            return short.TryParse(liftNo, out short number) ? number.ToString() : liftNo?.Trim();
        }

        private static string Key(string liftNo, short accessPointNo) => $"{NormalizeLiftNo(liftNo)}/{accessPointNo}";

        public bool TryGetValue(string liftNo, short accessPointNo, out ControlState state)
        {
            return this._states.TryGetValue(Key(liftNo, accessPointNo), out state);
        }

        public ControlState GetOrAdd(string liftNo, short accessPointNo)
        {
            return this._states.GetOrAdd(Key(liftNo, accessPointNo), _ => new ControlState());
        }
    }
}

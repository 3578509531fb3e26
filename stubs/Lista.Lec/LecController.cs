// Stand-in for lec.dll, the Lista LEC controller library (not the real library). It keeps the
// LEC units of the cabinets on each COM port in memory instead of talking to them over the port.
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TorvaNia.VendingMachines.Adapters.Lista;

namespace Lista.Lec
{
    /// <summary>
    /// Set as LecLibrary.StandIn. A unit (port, address, id) starts locked; Unlock releases it,
    /// the operator opens it (OpenUnit) and closing it locks it again (CloseUnit), as a LEC lock
    /// does when its drawer is pushed back.
    /// </summary>
    public sealed class LecController : ILecLibrary
    {
        private const uint InvalidHandle = uint.MaxValue;
        private const uint SystemOk = 1, Locked = 1, Unlocked = 2, Opened = 3;
        private const int NoSuchComPort = 2, InvalidHandleError = 6, InvalidParameter = 87;

        private readonly object _sync = new object();
        private readonly Dictionary<uint, uint> _handles = new Dictionary<uint, uint>();
        private readonly Dictionary<(uint port, uint address, byte id), uint> _units = new Dictionary<(uint, uint, byte), uint>();
        private readonly ThreadLocal<int> _lastError = new ThreadLocal<int>();
        private uint _nextHandle = 1;

        /// <summary>
        /// Calls made, one entry per call ("Unlock 1/7/3").
        /// </summary>
        public List<string> Calls { get; } = new List<string>();

        /// <summary>
        /// Above 0, an operator opens each unit this many milliseconds after it is unlocked and pushes
        /// it back as long after that (as the program uses it); 0 leaves both to the caller.
        /// </summary>
        public int OperatorMs { get; set; }

        public bool GetDllVersion(out uint major, out uint minor)
        {
            major = 1;
            minor = 0;
            return true;
        }

        public uint ConvertAddress(string address) => uint.TryParse(address, out var value) ? value : InvalidHandle;

        public uint Open(uint port)
        {
            lock (_sync)
            {
                if (port == 0)
                {
                    return Fail(NoSuchComPort) ? 0 : InvalidHandle;
                }
                _handles[_nextHandle] = port;
                return _nextHandle++;
            }
        }

        public bool Close(uint handle)
        {
            lock (_sync)
            {
                return _handles.Remove(handle) || Fail(InvalidHandleError);
            }
        }

        public bool Unlock(uint handle, uint address, byte id)
        {
            var unlocked = Command("Unlock", handle, address, id, state => state == Opened ? Opened : Unlocked);
            if (unlocked && OperatorMs > 0)
            {
                uint port;
                lock (_sync) port = _handles[handle];
                Task.Run(async () =>
                {
                    await Task.Delay(OperatorMs).ConfigureAwait(false);
                    OpenUnit(port, address, id);
                    await Task.Delay(OperatorMs).ConfigureAwait(false);
                    CloseUnit(port, address, id);
                });
            }
            return unlocked;
        }

        public bool Lock(uint handle, uint address, byte id) => Command("Lock", handle, address, id, state => state == Opened ? Opened : Locked);

        public bool GetStatus(uint handle, uint address, byte id, out uint system, out uint pending, out uint unit)
        {
            uint state = 0;
            var result = Command("GetStatus", handle, address, id, x => state = x);
            system = result ? SystemOk : 0;
            pending = 0;
            unit = state;
            return result;
        }

        public int GetLastError() => _lastError.Value;

        /// <summary>
        /// The operator pulls the unit open; only an unlocked unit opens.
        /// </summary>
        public bool OpenUnit(uint port, uint address, byte id) => Change(port, address, id, Unlocked, Opened);

        /// <summary>
        /// The operator pushes the unit back; it locks again.
        /// </summary>
        public bool CloseUnit(uint port, uint address, byte id) => Change(port, address, id, Opened, Locked);

        private bool Change(uint port, uint address, byte id, uint from, uint to)
        {
            lock (_sync)
            {
                if (State(port, address, id) != from)
                {
                    return false;
                }
                _units[(port, address, id)] = to;
                return true;
            }
        }

        private uint State(uint port, uint address, byte id) => _units.TryGetValue((port, address, id), out var state) ? state : Locked;

        private bool Command(string name, uint handle, uint address, byte id, System.Func<uint, uint> change)
        {
            lock (_sync)
            {
                Calls.Add($"{name} {(_handles.TryGetValue(handle, out var p) ? p : 0)}/{address}/{id}");
                if (!_handles.TryGetValue(handle, out var port))
                {
                    return Fail(InvalidHandleError);
                }
                if (address == InvalidHandle)
                {
                    return Fail(InvalidParameter);
                }
                _units[(port, address, id)] = change(State(port, address, id));
                return true;
            }
        }

        private bool Fail(int error)
        {
            _lastError.Value = error;
            return false;
        }
    }
}

// Stand-in for lec-library_x86.dll, the Lista 2023 LEC library (not the real library). It keeps
// one Lista 2023 cabinet in memory instead of talking to it over the network.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using TorvaNia.VendingMachines.Adapters.Lista2023;
using static TorvaNia.VendingMachines.Adapters.Lista2023.LECLibraryFacade;

namespace Lista.LecLibrary
{
    /// <summary>
    /// Set as LECLibraryFacade.StandIn. Drawers (backplanes) are addressed by their id, compartments
    /// by drawer * 128 + position. Drawers and compartments start locked and closed; the operator
    /// opens what is unlocked (OpenDrawer, OpenCompartment) and closes it again. Answers come on
    /// another thread through the callbacks, as the library gives them.
    /// </summary>
    public sealed class LecCabinet : ILECLibrary
    {
        private const int Ok = 0, InvalidArg = (int)LECErrorCode.LEC_ERROR_INVALID_ARG, NoRoute = (int)LECErrorCode.LEC_ERROR_NO_ROUTE;

        private class Unit
        {
            public bool IsOpen;
            public bool IsLocked = true;
            public uint UsageCount;
        }

        private sealed class Drawer : Unit
        {
            public byte Led1;
            public byte Leds;
            public uint LedColour;
            public readonly SortedDictionary<byte, Unit> Compartments = new SortedDictionary<byte, Unit>();
        }

        private readonly object _sync = new object();
        private readonly SortedDictionary<byte, Drawer> _drawers = new SortedDictionary<byte, Drawer>();
        private readonly string _ipAddress;
        private readonly int _port;
        private readonly uint _cabinetKey = 0x4C4543;
        private bool _connected;
        private LECBasicEventCallbackType _basicEvent;
        private LECInfoEventCallbackType _infoEvent;

        public LecCabinet(string ipAddress, int port)
        {
            _ipAddress = ipAddress;
            _port = port;
        }

        /// <summary>
        /// The cabinet the program uses where the library is absent: on 127.0.0.1 at the adapter's
        /// default port 11574, with drawer 1 (4 compartments) and drawer 2 (6 compartments).
        /// </summary>
        public LecCabinet() : this("127.0.0.1", 11574)
        {
            AddDrawer(1, 4).AddDrawer(2, 6);
        }

        /// <summary>
        /// Above 0, an operator opens each drawer or compartment this many milliseconds after it is
        /// unlocked, closes the compartment as long after that and then the drawer (as the program uses
        /// it); 0 leaves it to the caller.
        /// </summary>
        public int OperatorMs { get; set; }

        /// <summary>
        /// Calls made, one entry per call ("Unlock 2/3" for compartment 3 of drawer 2, "Unlock 2" for drawer 2).
        /// </summary>
        public List<string> Calls { get; } = new List<string>();

        /// <summary>
        /// Adds a drawer with LEDs led1..led1+leds-1 and the given number of compartments (0: a drawer without compartment locks).
        /// </summary>
        public LecCabinet AddDrawer(byte id, byte compartments, byte led1 = 1, byte leds = 8)
        {
            var drawer = new Drawer { Led1 = led1, Leds = leds };
            for (byte i = 1; i <= compartments; i++)
            {
                drawer.Compartments[i] = new Unit();
            }
            _drawers[id] = drawer;
            return this;
        }

        public bool IsDrawerOpen(byte id) { lock (_sync) return _drawers[id].IsOpen; }

        public bool IsDrawerLocked(byte id) { lock (_sync) return _drawers[id].IsLocked; }

        public bool IsCompartmentLocked(byte drawer, byte position) { lock (_sync) return _drawers[drawer].Compartments[position].IsLocked; }

        public uint DrawerLedColour(byte id) { lock (_sync) return _drawers[id].LedColour; }

        /// <summary>
        /// The operator pulls an unlocked drawer open; the cabinet reports DrawerOpenedEvent.
        /// </summary>
        public bool OpenDrawer(byte id) => MoveDrawer(id, true, LECEventCode.DrawerOpenedEvent);

        public bool CloseDrawer(byte id) => MoveDrawer(id, false, LECEventCode.DrawerClosedEvent);

        /// <summary>
        /// The operator lifts the lid of an unlocked compartment in an open drawer. Closing it again
        /// completes one use: the usage count goes up.
        /// </summary>
        public bool OpenCompartment(byte drawer, byte position)
        {
            lock (_sync)
            {
                var unit = _drawers[drawer].Compartments[position];
                if (!_drawers[drawer].IsOpen || unit.IsLocked || unit.IsOpen)
                {
                    return false;
                }
                unit.IsOpen = true;
                return true;
            }
        }

        public bool CloseCompartment(byte drawer, byte position)
        {
            lock (_sync)
            {
                var unit = _drawers[drawer].Compartments[position];
                if (!unit.IsOpen)
                {
                    return false;
                }
                unit.IsOpen = false;
                unit.UsageCount++;
                return true;
            }
        }

        private bool MoveDrawer(byte id, bool open, LECEventCode code)
        {
            LECBasicEventCallbackType callback;
            lock (_sync)
            {
                var drawer = _drawers[id];
                if (drawer.IsOpen == open || open && drawer.IsLocked)
                {
                    return false;
                }
                drawer.IsOpen = open;
                if (open)
                {
                    drawer.UsageCount++;
                }
                callback = _connected ? _basicEvent : null;
            }
            var handle = new LECEntityHandle { cabinetKey = _cabinetKey, lecIdentifier = id, type = (uint)LECEntityType.LEC_BACKPLANE };
            if (callback != null)
            {
                Task.Run(() => callback(handle, IntPtr.Zero, code));
            }
            return true;
        }

        public int LECGetLibraryVersion(ref LECVersion libraryVersion)
        {
            libraryVersion = new LECVersion { major = 1, minor = 0, patch = 0 };
            return Ok;
        }

        public int LECConnectCabinet(ref LECEntityHandle entityHandle, string ipAddress, int portNumber)
        {
            lock (_sync)
            {
                Calls.Add($"Connect {ipAddress}:{portNumber}");
                if (ipAddress != _ipAddress || portNumber != _port)
                {
                    return NoRoute;
                }
                _connected = true;
                entityHandle.cabinetKey = _cabinetKey;
                entityHandle.type = (uint)LECEntityType.LEC_CABINET;
                return Ok;
            }
        }

        public int LECDisconnectCabinet(ref LECEntityHandle entityHandle)
        {
            LECInfoEventCallbackType callback;
            lock (_sync)
            {
                if (!IsOurs(entityHandle))
                {
                    return InvalidArg;
                }
                _connected = false;
                callback = _infoEvent;
            }
            var handle = entityHandle;
            if (callback != null)
            {
                Task.Run(() => callback(handle, IntPtr.Zero, "Cabinet disconnected"));
            }
            return Ok;
        }

        public int LECRegisterBasicEventCallback(ref LECEntityHandle cabinetEntityHandle, IntPtr context, LECBasicEventCallbackType callbackFunction)
        {
            lock (_sync)
            {
                if (!IsOurs(cabinetEntityHandle)) return InvalidArg;
                _basicEvent = callbackFunction;
                return Ok;
            }
        }

        public int LECRegisterInfoEventCallback(ref LECEntityHandle cabinetEntityHandle, IntPtr context, LECInfoEventCallbackType callbackFunction)
        {
            lock (_sync)
            {
                if (!IsOurs(cabinetEntityHandle)) return InvalidArg;
                _infoEvent = callbackFunction;
                return Ok;
            }
        }

        public int LECGetCabinetInfo(ref LECEntityHandle cabinetEntityHandle, IntPtr context, LECCabinetInfoCallbackType callbackFunction)
        {
            var handle = cabinetEntityHandle;
            return Answer(handle, callbackFunction, () =>
            {
                var handles = new LECEntityHandle[5 * 3 * 2];
                var ids = _drawers.Keys.ToArray();
                for (var i = 0; i < ids.Length; i++)
                {
                    handles[i] = new LECEntityHandle { cabinetKey = _cabinetKey, lecIdentifier = ids[i], type = (uint)LECEntityType.LEC_BACKPLANE };
                }
                var info = new LECCabinetInfo { cabinetKey = _cabinetKey, backplaneHandles = handles, numberOfBackplaneHandles = (byte)ids.Length };
                return (Ok, info);
            }, (cb, code, info) => cb(context, code, info));
        }

        public int LECGetBackplaneInfo(ref LECEntityHandle backplaneEntityHandle, IntPtr context, LECBackplaneInfoCallbackType callbackFunction)
        {
            var handle = backplaneEntityHandle;
            return Answer(handle, callbackFunction, () =>
            {
                if (!_drawers.TryGetValue((byte)handle.lecIdentifier, out var drawer) || handle.lecIdentifier > byte.MaxValue)
                {
                    return (InvalidArg, default(LECBackplaneInfo));
                }
                var intelligent = drawer.Compartments.Count > 0;
                return (Ok, new LECBackplaneInfo
                {
                    lecIdentifier = handle.lecIdentifier,
                    id = handle.lecIdentifier,
                    height = 75,
                    isIntelligent = intelligent,
                    hasLock = true,
                    drawerHandle = new LECEntityHandle { cabinetKey = _cabinetKey, lecIdentifier = handle.lecIdentifier, type = (uint)LECEntityType.LEC_DRAWER },
                    led1 = drawer.Led1,
                    leds = drawer.Leds,
                });
            }, (cb, code, info) => cb(context, code, info));
        }

        public int LECGetDrawerInfo(ref LECEntityHandle drawerEntityHandle, IntPtr context, LECDrawerInfoCallbackType callbackFunction)
        {
            var handle = drawerEntityHandle;
            return Answer(handle, callbackFunction, () =>
            {
                if (!_drawers.TryGetValue((byte)handle.lecIdentifier, out var drawer) || handle.lecIdentifier > byte.MaxValue)
                {
                    return (InvalidArg, default(LECDrawerInfo));
                }
                var handles = new LECEntityHandle[51 * 2];
                var positions = drawer.Compartments.Keys.ToArray();
                for (var i = 0; i < positions.Length; i++)
                {
                    handles[i] = new LECEntityHandle { cabinetKey = _cabinetKey, lecIdentifier = (handle.lecIdentifier << 7) + positions[i], type = (uint)LECEntityType.LEC_COMPARTMENT };
                }
                return (Ok, new LECDrawerInfo { lecIdentifier = handle.lecIdentifier, id = handle.lecIdentifier, model = "LEC", compartmentHandles = handles, numberOfcompartmentHandles = (byte)positions.Length });
            }, (cb, code, info) => cb(context, code, info));
        }

        public int LECGetBackplaneStatus(ref LECEntityHandle backplaneEntityHandle, IntPtr context, LECBackplaneStatusCallbackType callbackFunction)
        {
            var handle = backplaneEntityHandle;
            return Answer(handle, callbackFunction, () =>
            {
                var drawer = FindDrawer(handle);
                return drawer == null
                    ? (InvalidArg, default(LECBackplaneStatus))
                    : (Ok, new LECBackplaneStatus { isOpen = drawer.IsOpen, isLocked = drawer.IsLocked, usageCount = drawer.UsageCount });
            }, (cb, code, status) => cb(context, code, status));
        }

        public int LECGetCompartmentStatus(ref LECEntityHandle compartmentEntityHandle, IntPtr context, LECCompartmentStatusCallbackType callbackFunction)
        {
            var handle = compartmentEntityHandle;
            return Answer(handle, callbackFunction, () =>
            {
                var unit = FindCompartment(handle);
                return unit == null
                    ? (InvalidArg, default(LECCompartmentStatus))
                    : (Ok, new LECCompartmentStatus { isOpen = unit.IsOpen, isLocked = unit.IsLocked, usageCount = unit.UsageCount, magnetVoltage = 24 });
            }, (cb, code, status) => cb(context, code, status));
        }

        public int LECSetLEDs(ref LECEntityHandle entityHandle, IntPtr leds, byte count, Side side, ColourSpec colour1, byte time1, ColourSpec colour2, byte time2, IntPtr context, LECSetResponseCallbackType callbackFunction)
        {
            var handle = entityHandle;
            var indexes = new byte[count];
            Marshal.Copy(leds, indexes, 0, count);
            var colour = ColourOf(colour1);
            return Answer(handle, callbackFunction, () =>
            {
                var drawer = FindDrawer(handle);
                if (drawer == null || indexes.Any(x => (byte)(x - drawer.Led1) >= drawer.Leds))
                {
                    return (InvalidArg, 0);
                }
                drawer.LedColour = colour;
                return (Ok, 0);
            }, (cb, code, _) => cb(context, code));
        }

        public int LECUnlock(ref LECEntityHandle entityHandle, IntPtr context, LECSetResponseCallbackType callbackFunction)
            => SetLock(entityHandle, false, "Unlock", context, callbackFunction);

        public int LECLock(ref LECEntityHandle entityHandle, IntPtr context, LECSetResponseCallbackType callbackFunction)
            => SetLock(entityHandle, true, "Lock", context, callbackFunction);

        private int SetLock(LECEntityHandle handle, bool locked, string name, IntPtr context, LECSetResponseCallbackType callbackFunction)
        {
            return Answer(handle, callbackFunction, () =>
            {
                var unit = handle.type == (uint)LECEntityType.LEC_COMPARTMENT ? FindCompartment(handle) : FindDrawer(handle);
                Calls.Add(handle.type == (uint)LECEntityType.LEC_COMPARTMENT ? $"{name} {handle.lecIdentifier >> 7}/{handle.lecIdentifier & 0x7F}" : $"{name} {handle.lecIdentifier}");
                if (unit == null)
                {
                    return (InvalidArg, 0);
                }
                unit.IsLocked = locked;
                if (!locked && OperatorMs > 0)
                {
                    Task.Run(() => Operate(handle));
                }
                return (Ok, 0);
            }, (cb, code, _) => cb(context, code));
        }

        private async Task Operate(LECEntityHandle handle)
        {
            var compartment = handle.type == (uint)LECEntityType.LEC_COMPARTMENT;
            var drawer = (byte)(compartment ? handle.lecIdentifier >> 7 : handle.lecIdentifier);
            var position = (byte)(handle.lecIdentifier & 0x7F);
            await Task.Delay(OperatorMs).ConfigureAwait(false);
            if (compartment)
            {
                OpenCompartment(drawer, position);
                await Task.Delay(OperatorMs).ConfigureAwait(false);
                CloseCompartment(drawer, position);
            }
            else if (!OpenDrawer(drawer) || _drawers[drawer].Compartments.Count > 0)
            {
                return;
            }
            await Task.Delay(OperatorMs).ConfigureAwait(false);
            CloseDrawer(drawer);
        }

        private Drawer FindDrawer(LECEntityHandle handle)
            => handle.type == (uint)LECEntityType.LEC_BACKPLANE && handle.lecIdentifier <= byte.MaxValue && _drawers.TryGetValue((byte)handle.lecIdentifier, out var drawer) ? drawer : null;

        private Unit FindCompartment(LECEntityHandle handle)
            => handle.type == (uint)LECEntityType.LEC_COMPARTMENT && _drawers.TryGetValue((byte)(handle.lecIdentifier >> 7), out var drawer)
               && drawer.Compartments.TryGetValue((byte)(handle.lecIdentifier & 0x7F), out var unit) ? unit : null;

        private bool IsOurs(LECEntityHandle handle) => _connected && handle.cabinetKey == _cabinetKey;

        /// <summary>
        /// A call on an unknown cabinet fails at once; otherwise the answer is worked out now and
        /// given through the callback on another thread.
        /// </summary>
        private int Answer<TCallback, TResult>(LECEntityHandle handle, TCallback callback, Func<(int code, TResult result)> work, Action<TCallback, uint, TResult> reply)
        {
            (int code, TResult result) answer;
            lock (_sync)
            {
                if (!IsOurs(handle))
                {
                    return NoRoute;
                }
                answer = work();
            }
            Task.Run(() => reply(callback, (uint)answer.code, answer.result));
            return Ok;
        }

        private static uint ColourOf(ColourSpec colour)
        {
            var p = Marshal.AllocHGlobal(4);
            try
            {
                Marshal.StructureToPtr(colour, p, false);
                return (uint)Marshal.ReadInt32(p);
            }
            finally
            {
                Marshal.FreeHGlobal(p);
            }
        }
    }
}

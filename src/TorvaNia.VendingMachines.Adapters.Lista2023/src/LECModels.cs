using System;
using System.Collections.Generic;
using System.Linq;

namespace TorvaNia.VendingMachines.Adapters.Lista2023.Models
{
    /// <summary>
    /// A node of the cabinet tree read from the LEC library during discovery. Logs collects the
    /// failures of all nodes; an entry means discovery did not succeed.
    /// </summary>
    internal abstract class Entity
    {
        public static readonly List<string> Logs = new List<string>();

        protected Entity(LECLibraryFacade.LECEntityHandle handle)
        {
            Handle = handle;
        }

        public LECLibraryFacade.LECEntityHandle Handle { get; }

        /// <summary>
        /// True once this node's own info callback has come (successful or not).
        /// </summary>
        public bool IsFetched { get; protected set; }

        public abstract void FetchChildrenInfo();

        public abstract bool IsDiscoveryFinished();

        protected void Log(string message)
        {
            lock (Logs)
            {
                Logs.Add(message);
            }
        }
    }

    internal class Cabinet : Entity
    {
        public Cabinet(LECLibraryFacade.LECEntityHandle handle, LECLibraryFacade.LECCabinetInfo info)
            : base(handle)
        {
            Info = info;
            IsFetched = true;
        }

        public LECLibraryFacade.LECCabinetInfo Info { get; }

        public List<Backplane> backplanes { get; } = new List<Backplane>();

        public override void FetchChildrenInfo()
        {
            var count = Math.Min(Info.numberOfBackplaneHandles, Info.backplaneHandles?.Length ?? 0);
            for (var i = 0; i < count; i++)
            {
                var handle = Info.backplaneHandles[i];
                handle.cabinetKey = Handle.cabinetKey;
                var backplane = new Backplane(handle);
                backplanes.Add(backplane);
                backplane.FetchChildrenInfo();
            }
        }

        public override bool IsDiscoveryFinished() => backplanes.All(x => x.IsDiscoveryFinished());
    }

    internal class Backplane : Entity
    {
        private LECLibraryFacade.LECBackplaneInfoCallbackType _callback;

        public Backplane(LECLibraryFacade.LECEntityHandle handle) : base(handle)
        {
        }

        public bool isIntelligent { get; private set; }
        public ushort height { get; private set; }
        public byte led1 { get; private set; }
        public byte leds { get; private set; }
        public Drawer drawer { get; private set; }

        public override void FetchChildrenInfo()
        {
            _callback = (context, code, info) =>
            {
                if (code != 0)
                {
                    Log($"GetBackplaneInfo for backplane {Handle.lecIdentifier} failed with code {code}");
                }
                else
                {
                    isIntelligent = info.isIntelligent;
                    height = info.height;
                    led1 = info.led1;
                    leds = info.leds;
                    if (info.isIntelligent)
                    {
                        var drawerHandle = info.drawerHandle;
                        drawerHandle.cabinetKey = Handle.cabinetKey;
                        drawer = new Drawer(drawerHandle);
                        drawer.FetchChildrenInfo();
                    }
                }
                IsFetched = true;
            };

            var handle = Handle;
            var result = LECLibraryFacade.LECGetBackplaneInfo(ref handle, IntPtr.Zero, _callback);
            if (result != 0)
            {
                Log($"GetBackplaneInfo for backplane {Handle.lecIdentifier} failed with result {result}");
                IsFetched = true;
            }
        }

        public override bool IsDiscoveryFinished() => IsFetched && (drawer == null || drawer.IsDiscoveryFinished());
    }

    internal class Drawer : Entity
    {
        private LECLibraryFacade.LECDrawerInfoCallbackType _callback;

        public Drawer(LECLibraryFacade.LECEntityHandle handle) : base(handle)
        {
        }

        public string Model { get; private set; }

        public List<LECLibraryFacade.LECEntityHandle> Compartments { get; } = new List<LECLibraryFacade.LECEntityHandle>();

        public int ActiveCompartmentsCount() => Compartments.Count;

        public override void FetchChildrenInfo()
        {
            _callback = (context, code, info) =>
            {
                if (code != 0)
                {
                    Log($"GetDrawerInfo for drawer {Handle.lecIdentifier} failed with code {code}");
                }
                else
                {
                    Model = info.model;
                    var count = Math.Min(info.numberOfcompartmentHandles, info.compartmentHandles?.Length ?? 0);
                    Compartments.AddRange(info.compartmentHandles.Take(count));
                }
                IsFetched = true;
            };

            var handle = Handle;
            var result = LECLibraryFacade.LECGetDrawerInfo(ref handle, IntPtr.Zero, _callback);
            if (result != 0)
            {
                Log($"GetDrawerInfo for drawer {Handle.lecIdentifier} failed with result {result}");
                IsFetched = true;
            }
        }

        public override bool IsDiscoveryFinished() => IsFetched;
    }

    internal class CompartmentStatus
    {
        public bool IsLocked { get; set; }
        public bool IsOpen { get; set; }
        public uint UsageCount { get; set; }
        public bool ButtonError { get; set; }
        public bool Intrusion { get; set; }
        public bool MagnetError { get; set; }
        public bool MagnetOn { get; set; }
        public ushort Voltage { get; set; }

        public override string ToString() =>
            $"IsLocked={IsLocked}, IsOpen={IsOpen}, UsageCount={UsageCount}, Voltage={Voltage}, MagnetOn={MagnetOn}, MagnetError={MagnetError}, Intrusion={Intrusion}, ButtonError={ButtonError}";
    }

    internal class BackplaneStatus
    {
        public bool IsLocked { get; set; }
        public bool IsOpen { get; set; }
        public uint UsageCount { get; set; }

        public override string ToString() => $"IsLocked={IsLocked}, IsOpen={IsOpen}, UsageCount={UsageCount}";
    }

    internal class BackplaneInfo
    {
        public byte Led1 { get; set; }
        public byte Leds { get; set; }
    }

    /// <summary>
    /// Open/closed state of each drawer as the cabinet's events report it. A drawer with no
    /// state yet is not available.
    /// </summary>
    internal class DrawerStatuses
    {
        private readonly Dictionary<uint, bool> _opened = new Dictionary<uint, bool>();

        public void SetStatus(uint drawer, bool isOpen)
        {
            lock (_opened)
                _opened[drawer] = isOpen;
        }

        public bool Remove(uint drawer)
        {
            lock (_opened)
                return _opened.Remove(drawer);
        }

        public bool IsAvailable(uint drawer)
        {
            lock (_opened)
                return _opened.ContainsKey(drawer);
        }

        public bool IsClosed(uint drawer)
        {
            lock (_opened)
                return _opened.TryGetValue(drawer, out var isOpen) && !isOpen;
        }

        public uint[] OpenedList()
        {
            lock (_opened)
                return _opened.Where(x => x.Value).Select(x => x.Key).ToArray();
        }
    }
}

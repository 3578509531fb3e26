using System.Runtime.InteropServices;

namespace TorvaNia.VendingMachines.Adapters.Lista
{
    /// <summary>
    /// The lec.dll calls the local command handler makes. Where lec.dll cannot be loaded (a
    /// non-Windows process), a managed implementation set as LecLibrary.StandIn answers them.
    /// </summary>
    public interface ILecLibrary
    {
        bool GetDllVersion(out uint major, out uint minor);

        uint ConvertAddress(string address);

        uint Open(uint port);

        bool Close(uint handle);

        bool Lock(uint handle, uint address, byte id);

        bool Unlock(uint handle, uint address, byte id);

        bool GetStatus(uint handle, uint address, byte id, out uint system, out uint pending, out uint unit);

        /// <summary>
        /// The error code of the last failing call, as Marshal.GetLastWin32Error gives it for lec.dll.
        /// </summary>
        int GetLastError();
    }

    public static class LecLibrary
    {
        /// <summary>
        /// When set, the local command handler calls it instead of lec.dll.
        /// </summary>
        public static ILecLibrary StandIn { get; set; }

        public static ILecLibrary Current => StandIn ?? Native.Instance;

        private sealed class Native : ILecLibrary
        {
            public static readonly Native Instance = new Native();

            public bool GetDllVersion(out uint major, out uint minor)
            {
                var version = new LEC.DLLVERSION();
                var result = LEC.GetDllVersion(version);
                major = version.Major;
                minor = version.Minor;
                return result;
            }

            public uint ConvertAddress(string address) => LEC.ConvertAddress(address);

            public uint Open(uint port) => LEC.Open(port);

            public bool Close(uint handle) => LEC.Close(handle);

            public bool Lock(uint handle, uint address, byte id) => LEC.Lock(handle, address, id);

            public bool Unlock(uint handle, uint address, byte id) => LEC.Unlock(handle, address, id);

            public bool GetStatus(uint handle, uint address, byte id, out uint system, out uint pending, out uint unit)
            {
                var status = new LEC.STATUS();
                var result = LEC.GetStatus(handle, address, id, status);
                system = status.System;
                pending = status.Pending;
                unit = status.Unit;
                return result;
            }

            public int GetLastError() => Marshal.GetLastWin32Error();
        }
    }
}

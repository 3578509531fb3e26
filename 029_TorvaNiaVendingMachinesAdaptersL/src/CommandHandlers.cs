using System;
using System.Runtime.InteropServices;

namespace TorvaNia.VendingMachines.Adapters.Lista
{
    internal enum CommandEnum
    {
        GetStatus,
        Unlock,
        Lock,
    }

    /// <summary>
    /// Runs one LEC command on one compartment: hardware address and location (compartment id) on
    /// a COM port.
    /// </summary>
    internal interface ICommandHandler
    {
        bool GetVersion();

        bool GetStatus(string hardwareAddress, string location, short comPortNumber, ref Status status);

        UnlockResult Unlock(string hardwareAddress, string location, short comPortNumber);

        bool Lock(string hardwareAddress, string location, short comPortNumber);
    }

    /// <summary>
    /// Calls lec.dll in this process. Each command opens the port, runs and closes it again.
    /// </summary>
    internal class LocalCommandHandler : ICommandHandler
    {
        private readonly string _name;

        public LocalCommandHandler(string name)
        {
            _name = name;
        }

        public bool GetVersion()
        {
            var version = new LEC.DLLVERSION();
            return LEC.GetDllVersion(version);
        }

        public bool GetStatus(string hardwareAddress, string location, short comPortNumber, ref Status status)
        {
            var lecStatus = new LEC.STATUS();
            var result = Run(hardwareAddress, comPortNumber, (handle, address) => LEC.GetStatus(handle, address, Convert.ToByte(location), lecStatus), out _);
            if (result)
            {
                status.System = lecStatus.System;
                status.Pending = lecStatus.Pending;
                status.Unit = lecStatus.Unit;
            }
            return result;
        }

        public UnlockResult Unlock(string hardwareAddress, string location, short comPortNumber)
        {
            var result = Run(hardwareAddress, comPortNumber, (handle, address) => LEC.Unlock(handle, address, Convert.ToByte(location)), out var error);
            return new UnlockResult { IsSucceeded = result, Error = result ? null : error };
        }

        public bool Lock(string hardwareAddress, string location, short comPortNumber)
        {
            return Run(hardwareAddress, comPortNumber, (handle, address) => LEC.Lock(handle, address, Convert.ToByte(location)), out _);
        }

        private bool Run(string hardwareAddress, short comPortNumber, Func<uint, uint, bool> command, out string error)
        {
            error = null;
            var handle = LEC.Open((uint)comPortNumber);
            if (handle == LEC.INVALID_HANDLE)
            {
                error = LEC.GetErrorString(Marshal.GetLastWin32Error());
                return false;
            }

            try
            {
                var address = LEC.ConvertAddress(hardwareAddress);
                var result = command(handle, address);
                if (!result)
                    error = LEC.GetErrorString(Marshal.GetLastWin32Error());
                return result;
            }
            finally
            {
                LEC.Close(handle);
            }
        }
    }

    /// <summary>
    /// The out-of-process (cloud) handler: its service is not part of this program, so every
    /// command reports failure.
    /// </summary>
    internal class RemoteCommandHandler : ICommandHandler
    {
        private readonly string _name;

        public RemoteCommandHandler(string name)
        {
            _name = name;
        }

        public bool GetVersion() => false;

        public bool GetStatus(string hardwareAddress, string location, short comPortNumber, ref Status status) => false;

        public UnlockResult Unlock(string hardwareAddress, string location, short comPortNumber) => new UnlockResult { IsSucceeded = false, Error = "Remote handler not available" };

        public bool Lock(string hardwareAddress, string location, short comPortNumber) => false;
    }
}

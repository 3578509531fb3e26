using System;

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
            return LecLibrary.Current.GetDllVersion(out _, out _);
        }

        public bool GetStatus(string hardwareAddress, string location, short comPortNumber, ref Status status)
        {
            uint system = 0, pending = 0, unit = 0;
            var result = Run(hardwareAddress, comPortNumber, (lec, handle, address) => lec.GetStatus(handle, address, Convert.ToByte(location), out system, out pending, out unit), out _);
            if (result)
            {
                status.System = system;
                status.Pending = pending;
                status.Unit = unit;
            }
            return result;
        }

        public UnlockResult Unlock(string hardwareAddress, string location, short comPortNumber)
        {
            var result = Run(hardwareAddress, comPortNumber, (lec, handle, address) => lec.Unlock(handle, address, Convert.ToByte(location)), out var error);
            return new UnlockResult { IsSucceeded = result, Error = result ? null : error };
        }

        public bool Lock(string hardwareAddress, string location, short comPortNumber)
        {
            return Run(hardwareAddress, comPortNumber, (lec, handle, address) => lec.Lock(handle, address, Convert.ToByte(location)), out _);
        }

        private bool Run(string hardwareAddress, short comPortNumber, Func<ILecLibrary, uint, uint, bool> command, out string error)
        {
            error = null;
            var lec = LecLibrary.Current;
            var handle = lec.Open((uint)comPortNumber);
            if (handle == LEC.INVALID_HANDLE)
            {
                error = LEC.GetErrorString(lec.GetLastError());
                return false;
            }

            try
            {
                var address = lec.ConvertAddress(hardwareAddress);
                var result = command(lec, handle, address);
                if (!result)
                    error = LEC.GetErrorString(lec.GetLastError());
                return result;
            }
            finally
            {
                lec.Close(handle);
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

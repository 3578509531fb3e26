// Stand-in for WiX 3 BootstrapperCore (Microsoft.Tools.WindowsInstallerXml.Bootstrapper), not the real library.
using System;

namespace Microsoft.Tools.WindowsInstallerXml.Bootstrapper
{
    /// <summary>
    /// Status is an HRESULT: zero or above is success.
    /// </summary>
    public class StatusEventArgs : EventArgs
    {
        public StatusEventArgs(int status)
        {
            Status = status;
        }

        public int Status { get; }
    }

    public class DetectCompleteEventArgs : StatusEventArgs
    {
        public DetectCompleteEventArgs(int status) : base(status)
        {
        }
    }

    public class PlanCompleteEventArgs : StatusEventArgs
    {
        public PlanCompleteEventArgs(int status) : base(status)
        {
        }
    }

    public class ApplyCompleteEventArgs : StatusEventArgs
    {
        public ApplyCompleteEventArgs(int status) : base(status)
        {
        }
    }

    public class DetectPackageCompleteEventArgs : StatusEventArgs
    {
        public DetectPackageCompleteEventArgs(string packageId, int status, PackageState state) : base(status)
        {
            PackageId = packageId;
            State = state;
        }

        public string PackageId { get; }

        public PackageState State { get; }
    }
}

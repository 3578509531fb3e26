// Stand-in for WiX 3 BootstrapperCore (Microsoft.Tools.WindowsInstallerXml.Bootstrapper), not the real library.
namespace Microsoft.Tools.WindowsInstallerXml.Bootstrapper
{
    public enum LaunchAction
    {
        Unknown,
        Help,
        Layout,
        Uninstall,
        Install,
        Modify,
        Repair
    }

    public enum Display
    {
        Unknown,
        Embedded,
        None,
        Passive,
        Full
    }

    public enum RelationType
    {
        None,
        Detect,
        Upgrade,
        Addon,
        Patch,
        Dependent,
        Update
    }

    public enum ResumeType
    {
        None,
        Invalid,
        Interrupted,
        RebootPending,
        Reboot,
        Suspend,
        Arp
    }

    public enum PackageState
    {
        Unknown,
        Obsolete,
        Absent,
        Cached,
        Present,
        Superseded
    }

    public enum LogLevel
    {
        None,
        Standard,
        Verbose,
        Debug,
        Error
    }
}

// Stand-in for WiX 3 BootstrapperCore (Microsoft.Tools.WindowsInstallerXml.Bootstrapper), not the real library.
namespace Microsoft.Tools.WindowsInstallerXml.Bootstrapper
{
    /// <summary>
    /// How the bundle was launched.
    /// </summary>
    public sealed class Command
    {
        public Command(LaunchAction action, Display display, RelationType relation = RelationType.None, ResumeType resume = ResumeType.None)
        {
            Action = action;
            Display = display;
            Relation = relation;
            Resume = resume;
        }

        public LaunchAction Action { get; }

        public Display Display { get; }

        public RelationType Relation { get; }

        public ResumeType Resume { get; }
    }
}

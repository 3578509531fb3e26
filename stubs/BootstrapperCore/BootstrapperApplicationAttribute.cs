// Stand-in for WiX 3 BootstrapperCore (Microsoft.Tools.WindowsInstallerXml.Bootstrapper), not the real library.
using System;

namespace Microsoft.Tools.WindowsInstallerXml.Bootstrapper
{
    /// <summary>
    /// Names the bootstrapper application class that the engine host creates from this assembly.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class BootstrapperApplicationAttribute : Attribute
    {
        public BootstrapperApplicationAttribute(Type bootstrapperApplicationType)
        {
            BootstrapperApplicationType = bootstrapperApplicationType;
        }

        public Type BootstrapperApplicationType { get; }
    }
}

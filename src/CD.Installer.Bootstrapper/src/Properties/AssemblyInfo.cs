using Eldatix.CD.Installer.Bootstrapper;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

// The bundle engine creates the bootstrapper application named here.
[assembly: BootstrapperApplication(typeof(Bootstrapper))]

/*
 * Gives the composition container an install-UI factory that builds each UI through
 * Activator.CreateInstance, so every UI type needs a public parameterless constructor.
 */
using System;
using System.ComponentModel.Composition;
using Eldatix.CD.Manager.Applications;
using Eldatix.CD.Manager.IInstallUI;

namespace Eldatix.CD.Manager.Console
{
    [Export(typeof(IInstallUiFactory))]
    public class InstallUiFactory : AbstractInstallUiFactory
    {
        protected override object CreateInstallUiInstance(Type installUiType)
        {
            return Activator.CreateInstance(installUiType);
        }
    }
}

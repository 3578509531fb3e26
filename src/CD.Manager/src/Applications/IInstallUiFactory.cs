/*
 * Contract for creating an ILatestInstallUi from a Type and for checking a Type with
 * ImplementsIInstallUi.
 */
using System;

using Eldatix.CD.Manager.IInstallUI;

namespace Eldatix.CD.Manager.Applications
{
    public interface IInstallUiFactory
    {
        ILatestInstallUi CreateUiInstance(Type installUiType);

        bool ImplementsIInstallUi(Type typeToCheck);
    }
}

/*
 * Event data for a module status change, carrying a non-null module name and whether that module
 * is ready; null names are rejected.
 */
using System;

namespace Eldatix.CD.Module.Context
{
    public sealed class CDModuleStatusEventArgs : EventArgs
    {
        public CDModuleStatusEventArgs(String moduleName, Boolean isReady)
        {
            if (moduleName == null)
                throw new ArgumentNullException(nameof(moduleName));

            ModuleName = moduleName;
            IsReady = isReady;
        }

        public String ModuleName { get; }

        public Boolean IsReady { get; }
    }
}

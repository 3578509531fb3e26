/*
 * A read-only view of a parsed manifest: its folder, its entry points and its package aliases.
 */
using System.Collections.Generic;

namespace Eldatix.CD.Manager.ModuleScripts
{
    public interface IManifest
    {
        string Directory { get; }
        IList<IEntryPoint> EntryPoints { get; }
        IList<string> PackageAliases { get; }
    }
}

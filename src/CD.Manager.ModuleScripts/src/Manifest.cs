/*
 * A parsed manifest of one ManifestType. Adding an entry point sets that entry point's Manifest to
 * this instance, and removing it clears the link. Aliases start as an empty list.
 */
using System.Collections.Generic;

namespace Eldatix.CD.Manager.ModuleScripts
{
    internal class Manifest : IManifest
    {
        public ManifestType Type { get; }

        public IList<string> PackageAliases { get; set; }

        public string Directory { get; set; }

        public Manifest(ManifestType type)
        {
            Type = type;
            // The cast means only EntryPoint instances can be added to EntryPoints.
            EntryPoints = new Collection<IManifest, IEntryPoint>(this, (ep, m) => ((EntryPoint)ep).Manifest = m);
            PackageAliases = new List<string>();
        }

        public IList<IEntryPoint> EntryPoints { get; }
    }
}

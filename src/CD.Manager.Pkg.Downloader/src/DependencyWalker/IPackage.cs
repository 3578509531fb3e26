/*
 * Minimal package identity: the id, the version and the applications it targets, as compared by
 * PackageComparer.
 */
using System;
using System.Collections.Generic;

namespace Eldatix.CD.Manager.Pkg.Downloader.DependencyWalker
{
    public interface IPackage
    {
        string Id { get; }
        Version Version { get; }
        ICollection<string> Applications { get; }
    }
}

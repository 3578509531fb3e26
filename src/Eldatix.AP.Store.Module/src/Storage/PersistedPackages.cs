/*
 * Process-wide in-memory cache of package metadata and publish flags, guarded by one reader-writer
 * lock. Alongside it is a derived list holding the highest published version of each application
 * id. Initialize loads a batch; Add, Remove and Publish change the cache under the write lock and
 * keep the derived list in step, either incrementally or by rebuilding it. Queries run under the
 * read lock and return new lists, so callers never iterate the shared collections.
 */
namespace Eldatix.AP.Store.Module.Storage
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using CD.Manager.Pkg.Repository;
    using CD.Manager.Pkg.Repository.Contracts;
    using System;

    /// <summary>
    /// Pairs metadata with its publish flag. Publish changes the flag on the stored instance in
    /// place.
    /// </summary>
    internal class PersistedPackageMetadata
    {
        public IPackageMetadata PackageMetadata { get; set; }
        public bool IsPublished { get; set; }
    }

    internal class PersistedPackages
    {
        public static readonly PersistedPackages Default = new PersistedPackages();

        private readonly ReaderWriterLockSlim _lock;
        /// <summary>
        /// The wrapper type does not override equality, so the set compares by reference. Two
        /// wrappers with the same id and version are both kept.
        /// </summary>
        private readonly HashSet<PersistedPackageMetadata> _packages;
        /// <summary>
        /// Holds at most one entry per application id: the published application package with the
        /// highest version. It must only be changed while the write lock is held.
        /// </summary>
        private readonly List<PersistedPackageMetadata> _publishedLatestApps;

        /// <summary>
        /// Ids match case-insensitively, but versions must be equal, so a lookup for "App" 1.0
        /// finds "app" 1.0.
        /// </summary>
        private readonly Func<IPackageMetadata, string, Version, bool> _findPackageByIdWithVersion = (pm, id, version) => string.Equals(pm.Id, id, StringComparison.InvariantCultureIgnoreCase) && pm.Version == version;
        private readonly Func<IPackageMetadata, string, bool> _findPackageByFilename = (pm, filename) => string.Equals(pm.FileName, filename, StringComparison.InvariantCultureIgnoreCase);

        private PersistedPackages()
        {
            _lock = new ReaderWriterLockSlim();
            _packages = new HashSet<PersistedPackageMetadata>();
            _publishedLatestApps = new List<PersistedPackageMetadata>();
        }

        public void Initialize(IEnumerable<PersistedPackageMetadata> packages)
        {
            try
            {
                _lock.EnterWriteLock();

                // Adds to whatever is already cached without clearing it, and skips only wrappers
                // that are already present as the same instances.
                _packages.UnionWith(packages);
                RecalculateLatestApps();
            }
            finally
            {
                _lock.ExitWriteLock();
            }
        }

        public void Add(PersistedPackageMetadata packageMetadata)
        {
            try
            {
                _lock.EnterWriteLock();

                _packages.Add(packageMetadata);
                // Updates the latest list incrementally instead of rebuilding it, which works
                // because an addition can only raise an application's latest version.
                AddToLatestApps(packageMetadata);
            }
            finally
            {
                _lock.ExitWriteLock();
            }
        }

        public void Remove(IPackageMetadata packageMetadata)
        {
            try
            {
                _lock.EnterWriteLock();

                // Removes every cached entry whose id matches case-insensitively and whose version
                // is equal, regardless of file name or publish state.
                _packages.RemoveWhere(x => _findPackageByIdWithVersion(x.PackageMetadata, packageMetadata.Id, packageMetadata.Version));
                RemoveFromLatestApps(packageMetadata);
            }
            finally
            {
                _lock.ExitWriteLock();
            }
        }

        public void Publish(IPackageMetadata packageMetadata, bool publish)
        {
            // Non-application packages are ignored completely: their flag is left unchanged and no
            // lock is taken.
            if (packageMetadata.PackageType.IsApplicationPackage())
            {
                try
                {
                    _lock.EnterWriteLock();

                    // Matches by file name case-insensitively and updates only the first match.
                    // The list is rebuilt even when nothing matched.
                    var foundPackage = _packages.FirstOrDefault(x => _findPackageByFilename(x.PackageMetadata, packageMetadata.FileName));
                    if (foundPackage != null)
                    {
                        foundPackage.IsPublished = publish;
                    }

                    RecalculateLatestApps();
                }
                finally
                {
                    _lock.ExitWriteLock();
                }
            }
        }

        public List<IPackageMetadata> GetPackagesById(string id)
        {
            return GetPackages(x => string.Equals(x.Id, id, StringComparison.InvariantCultureIgnoreCase));
        }

        public IPackageMetadata GetPackageByIdAndVersion(string id, string versionString)
        {
            // Version.Parse runs inside the predicate, so an invalid string throws only if the
            // cache holds at least one package. SingleOrDefault throws if two cached entries share
            // the id and version.
            return GetPackages(x => _findPackageByIdWithVersion(x, id, Version.Parse(versionString))).SingleOrDefault();
        }

        public IPackageMetadata GetPackageByFileName(string fileName)
        {
            // Throws if more than one cached entry has this file name, which the reference-based
            // set allows.
            return GetPackages(x => _findPackageByFilename(x, fileName)).SingleOrDefault();
        }

        public List<IPackageMetadata> GetPublishedLatestApplications()
        {
            try
            {
                _lock.EnterReadLock();

                // The copy lets callers use the result after the read lock is released.
                return _publishedLatestApps.Select(x => x.PackageMetadata).ToList();
            }
            finally
            {
                _lock.ExitReadLock();
            }
        }

        public List<IPackageMetadata> GetPackages()
        {
            return GetPackages(x => true);
        }

        /// <summary>
        /// The predicate runs while the read lock is held, so it must not call back into methods
        /// that take this lock.
        /// </summary>
        private List<IPackageMetadata> GetPackages(Func<IPackageMetadata, bool> predicate)
        {
            try
            {
                _lock.EnterReadLock();

                return _packages.Where(x => predicate(x.PackageMetadata)).Select(x => x.PackageMetadata).ToList();
            }
            finally
            {
                _lock.ExitReadLock();
            }
        }

        /// <summary>
        /// Callers must hold the write lock. For example, if application A has published 1.0 and
        /// 2.0 and an unpublished 3.0, the list ends up holding A 2.0.
        /// </summary>
        private void RecalculateLatestApps()
        {
            _publishedLatestApps.Clear();
            _publishedLatestApps.AddRange(_packages.Where(i => i.IsPublished && i.PackageMetadata.PackageType.IsApplicationPackage())
                                                   .GroupBy(i => i.PackageMetadata.Id)
                                                   .Select(i => i.OrderByDescending(j => j.PackageMetadata.Version).First()));
        }

        private PersistedPackageMetadata FindLatestApp(string id)
        {
            // Matches ids exactly, unlike the case-insensitive comparison used by the lookups
            // above.
            return _publishedLatestApps.FirstOrDefault(x => x.PackageMetadata.Id == id);
        }

        private void AddToLatestApps(PersistedPackageMetadata ppm)
        {
            // Unpublished packages and non-application packages leave the list unchanged. For an
            // equal version the entry already present is kept.
            if (ppm.IsPublished && ppm.PackageMetadata.PackageType.IsApplicationPackage())
            {
                var publishedApp = FindLatestApp(ppm.PackageMetadata.Id);
                if (publishedApp == null)
                {
                    _publishedLatestApps.Add(ppm);
                }
                else if (publishedApp.PackageMetadata.Version < ppm.PackageMetadata.Version)
                {
                    _publishedLatestApps.Remove(publishedApp);
                    _publishedLatestApps.Add(ppm);
                }
            }
        }

        private void RemoveFromLatestApps(IPackageMetadata pm)
        {
            if (pm.PackageType.IsApplicationPackage())
            {
                var publishedApp = FindLatestApp(pm.Id);
                if (publishedApp != null)
                {
                    // Rebuilding from the cache after the removal lets the next-highest published
                    // version take the slot. For example, if published 1.0 and 2.0 exist and 2.0
                    // is removed, 1.0 becomes the latest.
                    _publishedLatestApps.Remove(publishedApp);
                    RecalculateLatestApps();
                }
            }
        }
    }
}

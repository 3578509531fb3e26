/*
 * Turns include patterns from IncludedModules files into module skeletons and reports missing
 * directories as errors in the shared context.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Eldatix.CD.IO;

namespace Eldatix.CD.Configuration
{
    internal sealed class IncludedModulesLoader
    {
        private readonly CDConfigurationContext _context;

        public IncludedModulesLoader(CDConfigurationContext context)
        {
            if (context == null) throw new ArgumentNullException(nameof(context));
            _context = context;
        }

        /// <summary>
        /// This is an iterator. The null checks, directory tests and error messages run only as the
        /// result is enumerated, and they run again on each enumeration.
        /// </summary>
        public IEnumerable<CDModuleSkeleton> Load(CDEnvironmentSkeleton environment, IEnumerable<string> includes)
        {
            if (environment == null) throw new ArgumentNullException(nameof(environment));
            if (includes == null) throw new ArgumentNullException(nameof(includes));

            var directories = from p in includes
                              from dir in ExpandGlobPattern(environment.Location, p)
                              select dir;

            foreach (var dir in directories)
            {
                if (dir.Exists)
                {
                    yield return new CDModuleSkeleton(dir);
                }
                else
                {
                    // A missing directory is recorded and skipped instead of throwing.
                    _context.Errors.Add($"Included module not found: {dir}");
                }
            }
        }

        private static IEnumerable<DirectoryInfo> ExpandGlobPattern(DirectoryInfo root, string path)
        {
            // Only a trailing \* counts as a glob: "Shared\*" yields every immediate subdirectory
            // of Shared, resolved from root. Shared must exist, since GetDirectories throws
            // otherwise. Any other path names a single directory.
            if (path.EndsWith(@"\*"))
            {
                var nonglob = root.GetDirectory(path.Substring(0, path.Length - 2));
                return nonglob.GetDirectories();
            }

            return new DirectoryInfo[] { root.GetDirectory(path) };
        }
    }
}

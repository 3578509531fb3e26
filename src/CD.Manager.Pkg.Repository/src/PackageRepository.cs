/*
 * Serves package metadata and package files from one folder of .nupkg files. Listing reads only
 * the top level of the folder. Lookups by id search all subfolders for files named
 * id.version.nupkg, take the version from the file name, keep versions inside an inclusive range
 * and choose the highest. Each lookup by id goes through the private FindPackageMetadata, which
 * logs each step through PackageRepositoryEventSource and then opens the chosen file to build its
 * metadata with PackageMetadataFactory. Nothing is cached, so every call scans the disk again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Eldatix.CD.Manager.Pkg.Repository.Contracts;
using Eldatix.CD.Manager.Pkg.Repository.Helpers;
using Eldatix.CD.Manager.Pkg.Repository.Logging;

namespace Eldatix.CD.Manager.Pkg.Repository
{
	public class PackageRepository : IPackageRepository
	{
		private readonly DirectoryInfo _localFolder;

	    private PackageRepository(string localFolder)
		{
			// The folder need not exist here; GetPackages checks for it, but the lookups call
			// GetFiles directly, which throws DirectoryNotFoundException when the folder is
			// missing.
			_localFolder = new DirectoryInfo(localFolder);
        }

        public string Source
        {
            get { return _localFolder.FullName; }
        }

        public static PackageRepository FromLocalPath(string localFolder)
        {
            return new PackageRepository(localFolder);
        }

        /// <summary>
        /// This is an exact-version lookup that throws PackageRepositoryException when no file
        /// matches, unlike FindPackage and Exists, which return null or false.
        /// </summary>
        public IPackageMetadata GetPackage(string id, Version version)
        {
			return FindPackageMetadata(id, version);
		}

		/// <summary>
		/// This is a lazy iterator: each file is opened only as the caller advances, and its stream
		/// is closed before the next file. Archives without a .nuspec are skipped.
		/// </summary>
		public IEnumerable<IPackageMetadata> GetPackages()
		{
			if (!_localFolder.Exists)
			{
				yield break;
			}

			foreach (FileInfo fi in _localFolder.GetFiles("*.nupkg", SearchOption.TopDirectoryOnly))
			{
				using (var stream = fi.OpenRead())
				{
					var package = PackageMetadataFactory.Default.Create(stream, fi.Name, fi.Length, fi.LastWriteTimeUtc);
					if (package != null)
					{
						yield return package;
					}
				}
			}
		}
		
		/// <summary>
		/// Either bound may be null for an open end, both bounds are inclusive, and the highest
		/// matching version wins; the result is null when nothing matches.
		/// </summary>
		public IPackageMetadata FindPackage(string id, Version minVersion, Version maxVersion)
		{
			string fullPackageFilename;
			var package = FindPackageMetadata(id, minVersion, maxVersion, false, out fullPackageFilename);
			return package;
		}

        public bool Exists(string id, Version version)
        {
            string fullPackageFilename;
            // Passing the same version as both bounds turns the inclusive range into an exact
            // match.
            var package = FindPackageMetadata(id, version, version, false, out fullPackageFilename);
            return package != null;
        }

        /// <summary>
        /// The caller owns the returned stream and must dispose it.
        /// </summary>
        public Stream GetPackageStream(string id, Version version)
        {
            var packageFilename = GetPackageFileName(id, version);
            if (packageFilename == null)
            {
                throw new PackageRepositoryException($"Package {id} {version} not found!");
            }

            return File.OpenRead(packageFilename);
        }

        public T FindManifest<T>(string id, Version version)
        {
            // Exists and GetPackageStream each scan the folder again.
            return !Exists(id, version) ? default(T) : PackageMetadataHelper.FindManifest<T>(GetPackageStream(id, version));
        }
        
        public Stream FindManifestStream(string id, Version version)
        {
            return !Exists(id, version) ? null : PackageMetadataHelper.FindManifestStream(GetPackageStream(id, version));
        }

        /// <summary>
        /// The highest version of each id is picked before filtering, so an id whose newest version
        /// is not an application package yields nothing, even if older versions are application
        /// packages.
        /// </summary>
        public IEnumerable<IPackageMetadata> GetLatestApplications()
        {
            return GetPackages()
                .GroupBy(x => x.Id)
                .Select(x => x.OrderByDescending(y => y.Version).First())
                .Where(x => x.PackageType.IsApplicationPackage());
        }

        public string GetPackageFileName(string packageId, Version version)
        {         
            string result;
            return FindPackageMetadata(packageId, version, version, false, out result) == null ? null : result;
        }

        private IPackageMetadata FindPackageMetadata(string id, Version version, bool throwIfNotFound = true)
        {
			string pathToPackage;
			return FindPackageMetadata(id, version, version, throwIfNotFound, out pathToPackage);
		}

		private IPackageMetadata FindPackageMetadata(string id, Version minVersion, Version maxVersion, bool throwIfNotFound, out string fullPackageFilename)
		{
			var versionSpec = new NuGet.VersionSpec
			{
				IsMinInclusive = true,
                IsMaxInclusive = true
			};

			if (minVersion != null)
			{
				versionSpec.MinVersion = minVersion.ToSemanticVersion();
			}

			if (maxVersion != null)
			{
				versionSpec.MaxVersion = maxVersion.ToSemanticVersion();
			}

			// The pattern also matches ids that share this prefix, such as Foo.Bar.1.0.nupkg for
			// id Foo; those fail version parsing below and are dropped.
			var fileInfos = _localFolder.GetFiles(id + ".*.nupkg", SearchOption.AllDirectories).ToList();
			PackageRepositoryEventSource.Log.FindPackageMetadataStart(id, minVersion?.ToString() ?? "null", maxVersion?.ToString() ?? "null",
                versionSpec.ToString());
			PackageRepositoryEventSource.Log.FindPackageMetadataFilesFound(id, fileInfos.Count);

			var matchingFileName = fileInfos
				.Select(i => new
				{
					Filename = i.FullName,
					Version = GetVersionFromNupkgFilename(i.FullName, id)?.ToSemanticVersion()
				})

				// Extra check that the version of the package is actually in the expected range
				// Just in case we find wrong file in directory
				.Where(i =>
				{
					var passed = IsExpectedVersion(i.Version, versionSpec);
					PackageRepositoryEventSource.Log.FindPackageMetadataFileChecked(Path.GetFileName(i.Filename), i.Version?.ToString() ?? "null", passed);
					return passed;
				})
				.OrderByDescending(i => i.Version)
				.Select(i => i.Filename)
				.FirstOrDefault();

			if (matchingFileName != null)
			{
				var fileInfo = new FileInfo(matchingFileName);
				PackageRepositoryEventSource.Log.FindPackageMetadataSelected(
                    id, 
                    GetVersionFromNupkgFilename(matchingFileName, id)?.ToString() ?? "unknown",
					fileInfo.Name,
					fileInfo.FullName);
			}
			else
			{
				PackageRepositoryEventSource.Log.FindPackageMetadataNotFound(id, minVersion?.ToString() ?? "null", maxVersion?.ToString() ?? "null");
			}

            if (throwIfNotFound && matchingFileName == null)
			{
				throw new PackageRepositoryException($"Package {id} {versionSpec} not found!");
			}

			if (matchingFileName == null)
			{
				fullPackageFilename = null;
				return null;
			}
			
			var fi = new FileInfo(matchingFileName);
			// fullPackageFilename is set even when the factory returns null for a file without a
			// .nuspec.
			using (var stream = fi.OpenRead())
			{
				fullPackageFilename = fi.FullName;
				return PackageMetadataFactory.Default.Create(stream, fi.Name, fi.Length, fi.LastWriteTimeUtc);
			}
		}

		/// <summary>
		/// A null version, which comes from a file name that cannot be parsed, never matches, and a
		/// null bound is not checked. With the range [1.0, 2.0], version 2.0 passes because both
		/// bounds are inclusive, while 2.0.1 fails the maximum check.
		/// </summary>
		private static bool IsExpectedVersion(NuGet.SemanticVersion packageVersion, NuGet.VersionSpec expectedVersion)
		{
			if (packageVersion == null)
			{
				return false;
			}

			if (expectedVersion.MinVersion != null && 
			    !MatchesMinVersionCondition(packageVersion, expectedVersion.MinVersion, expectedVersion.IsMinInclusive))
			{
				return false;
			}

			if (expectedVersion.MaxVersion != null && 
			    !MatchesMaxVersionCondition(packageVersion, expectedVersion.MaxVersion, expectedVersion.IsMaxInclusive))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// An inclusive bound allows a version equal to the minimum; an exclusive bound requires a
		/// version strictly greater.
		/// </summary>
		private static bool MatchesMinVersionCondition(NuGet.SemanticVersion packageVersion, NuGet.SemanticVersion minVersion, bool isInclusive)
		{
			if (isInclusive)
			{
				if (packageVersion < minVersion)
				{
					return false;
				}
			}
			else if (packageVersion <= minVersion)
            {
                return false;
            }

			return true;
		}

		/// <summary>
		/// An inclusive bound allows a version equal to the maximum; an exclusive bound requires a
		/// version strictly lower.
		/// </summary>
		private static bool MatchesMaxVersionCondition(NuGet.SemanticVersion packageVersion, NuGet.SemanticVersion maxVersion, bool isInclusive)
		{
			if (isInclusive)
			{
				if (packageVersion > maxVersion)
				{
					return false;
				}
			}
			else if (packageVersion >= maxVersion)
			{
				return false;
			}

            return true;
        }

        /// <summary>
        /// Strips the id and the dots around the version: Foo.1.2.3.nupkg with id Foo becomes
        /// Foo.1.2.3, then .1.2.3, then 1.2.3. System.Version needs two to four numeric parts, so
        /// names such as Foo.1.nupkg or Foo.1.0.0-beta.nupkg give null.
        /// </summary>
        private Version GetVersionFromNupkgFilename(string filename, string packageId)
        {
            if (!Version.TryParse(Path.GetFileNameWithoutExtension(filename)?.Substring(packageId.Length).Trim('.'), out var result))
            {
                return null;
            }
            return result;
        }
    }
}

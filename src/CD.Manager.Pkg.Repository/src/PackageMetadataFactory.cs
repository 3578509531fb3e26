/*
 * Reads a .nupkg zip stream into package metadata. It finds the root .nuspec and parses it with
 * NuGet. It classifies the package type from the package id or the embedded manifest, and reads an
 * optional startup priority from that manifest. The two public Create overloads differ only in how
 * the file name is chosen, and both lead to one private builder that returns null when no usable
 * .nuspec is found. Declared dependencies are converted through the shared DependencyFactory
 * instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using Eldatix.CD.Manager.Pkg.Repository.Contracts;

namespace Eldatix.CD.Manager.Pkg.Repository
{
	public class PackageMetadataFactory
	{
		private PackageMetadataFactory()
		{
		}

		public static PackageMetadataFactory Default { get; } = new PackageMetadataFactory();

		public IPackageMetadata Create(Stream packageStream, long fileSize, DateTimeOffset? fileLastWriteUtc)
		{
			// The name is built only after the metadata is populated, so it comes from the id and
			// version in the .nuspec rather than from the file on disk.
			return Create(packageStream, packageMetadata => packageMetadata.IdWithVersion + ".nupkg", fileSize, fileLastWriteUtc);
		}

        public IPackageMetadata Create(Stream packageStream, string filename, long fileSize, DateTimeOffset? fileLastWriteUtc)
	    {
	        return Create(packageStream, packageMetadata => filename, fileSize, fileLastWriteUtc);
	    }

		private IPackageMetadata Create(Stream packageStream, Func<IPackageMetadata, string> getFilename, long fileSize, DateTimeOffset? fileLastWriteUtc)
		{
			// The ZipArchive is created without leaveOpen, so disposing it also disposes
			// packageStream, and callers cannot reuse that stream afterwards.
			using (var package = new ZipArchive(packageStream))
			{
				// Only files at the archive root are considered, and the first whose name ends in
				// .nuspec, in any letter case, is used; a .nuspec inside a subfolder is ignored.
				var nuspecFile = package
					.GetFilesInDirectory("")
					.FirstOrDefault(x => x.EndsWith(".nuspec", StringComparison.InvariantCultureIgnoreCase));

				if (nuspecFile != null)
				{
					var nuspecFileEntry = package.GetEntry(nuspecFile);
					// A StartupPriority value that is present but not an integer makes int.Parse
					// throw FormatException, which ends the whole Create call.
					var startupPriority = GetStartupPriority(package);

					using (var nuspecStream = nuspecFileEntry.Open())
					{
						var nugetPackage = NuGet.Manifest.ReadFrom(nuspecStream, false);
						if (nugetPackage != null)
						{
							var packageType = package.GetPackageType(nugetPackage.Metadata.Id);
							return CreatePackageMetadata(nugetPackage.Metadata, packageType, getFilename, fileSize, fileLastWriteUtc, startupPriority);
						}
					}
				}
			}

			return null;
		}

	    private int? GetStartupPriority(ZipArchive zipArchive)
		{
			int? startupPriority = null;
			
			using (var manifestStream = zipArchive.GetManifestStream())
			{
				if (manifestStream != null)
				{
					var priority = XDocument
						.Load(manifestStream)
						.Root
						?.Element("StartupPriority")
						?.Value;

					if (!string.IsNullOrEmpty(priority))
					{
						startupPriority = int.Parse(priority);
					}
				}
			}

			return startupPriority;
		}

		private static IPackageMetadata CreatePackageMetadata(NuGet.IPackageMetadata nugetPackage, PackageType packageType, Func<IPackageMetadata, string> getFilename, long fileSize, DateTimeOffset? fileLastWriteUtc, int? startupPriority)
		{
			var metadata = new Implementation.PackageMetadata
			{
				Id = nugetPackage.Id,
				VersionString = nugetPackage.Version?.Version?.ToString(),
				PackageType = packageType,
				DependenciesList = GetDeclaredDepencies(nugetPackage).ToList(),
				FileSize = fileSize,
				FileLastModified = fileLastWriteUtc,
				StartupPriority = startupPriority
			};

			// This is assigned after the initializer because the callback receives the populated
			// object and may build the name from its id and version.
			metadata.FileName = getFilename(metadata);
			return metadata;
		}

		private static List<IDependency> GetDeclaredDepencies(NuGet.IPackageMetadata packageMetadata)
		{
			// Null dependency sets are skipped, and a dependency without a version spec is given
			// null minimum and maximum versions.
			return packageMetadata
				.DependencySets
				.Where(dependencySet => dependencySet != null)
				.SelectMany(dependencySet => dependencySet.Dependencies)
				.Select(dependency => DependencyFactory.Default.Create(dependency.Id, dependency.VersionSpec?.MinVersion?.Version, dependency.VersionSpec?.MaxVersion?.Version))
				.ToList();
		}
	}
}

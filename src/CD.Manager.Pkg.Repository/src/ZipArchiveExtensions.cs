/*
 * Navigates the entries of a package zip as a folder tree and classifies packages. Entry names use
 * '/' as the separator, so folder paths from callers are normalized to that form with a trailing
 * slash before case-insensitive prefix matching. The manifest is the first entry under
 * content/packageroot whose name ends with manifest.xml. For ids that are not fixed platform ids,
 * the manifest's file name decides the package type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Eldatix.CD.Manager.Pkg.Repository.Contracts;

namespace Eldatix.CD.Manager.Pkg.Repository
{
	public static class ZipArchiveExtensions
	{
		private const string ModuleManifest = "modulemanifest.xml";
		private const string PrismModuleManifest = "prismmodulemanifest.xml";
		private const string ApplicationsManifest = "applicationmanifest.xml";
		private const string PrerequisiteManifest = "prerequisitemanifest.xml";

		private const string PackageRootFolder = "content/packageroot";
		private const string ManifestSuffix = "manifest.xml";

		private static Func<ZipArchiveEntry, bool> ManifestPredicate
		{
			get
			{
				// The folder constant has no trailing slash, so any entry path that begins with
				// that text matches. Any name ending in manifest.xml also qualifies, including
				// names that later map to Unsupported.
				return entry => entry.FullName.StartsWith(PackageRootFolder, StringComparison.InvariantCultureIgnoreCase) && 
				                entry.FullName.EndsWith(ManifestSuffix, StringComparison.InvariantCultureIgnoreCase);
			}
		}
		
		public static Stream GetManifestStream(this ZipArchive package)
		{
			// Returns null when no entry matches; otherwise the first match in archive order is
			// opened, and the caller disposes the stream.
			return package
				.Entries
				.FirstOrDefault(ManifestPredicate)
				?.Open();
		}

		internal static string GetManifestFileName(this ZipArchive package)
		{
			// Entry Name is the last path segment, which GetPackageTypeFromManifest compares.
			return package
				.Entries
				.Where(ManifestPredicate)
				.Select(i => i.Name)
				.FirstOrDefault();
		}

		public static IEnumerable<string> GetFilesInDirectory(this ZipArchive zipArchive, string directoryPath)
		{
			// With the prefix content/, the entry content/a.txt gives one segment, a.txt, and is
			// kept. The entry content/sub/b.txt gives two segments and is dropped. The folder
			// entry content/ gives one empty segment and is dropped.
			return zipArchive
				.GetEntriesInDirectoryInternal(directoryPath)
				.Select(x => x.Split(Path.AltDirectorySeparatorChar))
				.Where(x => x.Length == 1 && x[0].Length > 0)
				.Select(x => x.First())
				.Distinct();
		}

		public static IEnumerable<string> GetDirectoriesInDirectory(this ZipArchive zipArchive, string directoryPath)
		{
			return zipArchive
				.GetEntriesInDirectoryInternal(directoryPath)
				.Select(x => x.Split(Path.AltDirectorySeparatorChar))
				.Where(x => x.Length > 1)
				.Select(x => x.First())
				.Distinct()
				.Where(x => !string.IsNullOrEmpty(x));
		}

		public static IEnumerable<string> GetEntriesInDirectory(this ZipArchive zipArchive, string directoryPath)
		{
			return zipArchive
				.GetEntriesInDirectoryInternal(directoryPath)
				.Select(x => x.Split(Path.AltDirectorySeparatorChar))
				.Select(x => x.First())
				.Distinct()
				.Where(x => !string.IsNullOrEmpty(x));
		}

		private static IEnumerable<string> GetEntriesInDirectoryInternal(this ZipArchive zipArchive, string directoryPath)
		{
			directoryPath = ConvertToZipDirectoryPath(directoryPath);
			// With an empty prefix every entry matches and keeps its full name, which is how the
			// archive root is listed.
			return zipArchive.Entries.Where(x => x.FullName.StartsWith(directoryPath, StringComparison.InvariantCultureIgnoreCase)).Select(x => x.FullName.Substring(directoryPath.Length));
		}

		public static IEnumerable<ZipArchiveEntry> GetEntriesInDirectoryRecursive(this ZipArchive zipArchive, string directoryPath)
		{
			directoryPath = ConvertToZipDirectoryPath(directoryPath);
			return zipArchive.Entries.Where(x => x.FullName.StartsWith(directoryPath, StringComparison.InvariantCultureIgnoreCase)); 
		}

		private static string ConvertToZipDirectoryPath(string directoryPath)
		{
			// On Windows, content\packageroot\ becomes content/packageroot/, and the added
			// trailing slash keeps content from matching contentfiles/.
			directoryPath = directoryPath
				.Replace(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
				.Trim(Path.AltDirectorySeparatorChar);
			if (!string.IsNullOrEmpty(directoryPath))
			{
				directoryPath = $"{directoryPath}{Path.AltDirectorySeparatorChar}";
			}

			return directoryPath;
		}

		public static string GetFilePathRelativeToFolder(this ZipArchiveEntry zipPath, string folder)
		{
			folder = ConvertToZipDirectoryPath(folder);
			// Cuts the length of the normalized folder off the front and switches to platform
			// separators: with folder content, the entry content/lib/a.dll gives lib\a.dll on
			// Windows.
			return zipPath.FullName.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar).Substring(folder.Length);
		}
		
		public static PackageType GetPackageType(this ZipArchive zipArchive, string packageId)
		{
			// Fixed platform ids are matched exactly and case-sensitively before the manifest is
			// consulted.
			switch (packageId)
			{
				case PlatformPackages.DesktopServerHost:
					return PackageType.DesktopServerHost;
				case PlatformPackages.DesktopClientHost:
					return PackageType.DesktopClientHost;
				case PlatformPackages.DesktopAdminClient:
					return PackageType.DesktopAdminClient;
				case PlatformPackages.Manager:
					return PackageType.Manager;
				case PlatformPackages.PlatformRuntime:
					return PackageType.PlatformRuntime;
				case PlatformPackages.PlatformTools:
					return PackageType.PlatformTools;
				default:
					return zipArchive.GetPackageTypeFromManifest();
			}
		}

		private static PackageType GetPackageTypeFromManifest(this ZipArchive zipArchive)
		{
			var manifestFile = zipArchive.GetManifestFileName();
			if (manifestFile == null)
			{
				return PackageType.Unsupported;
			}
			
			// Only the lower-cased file name is compared, so the subfolder of content/packageroot
			// that holds the manifest does not matter.
			switch (manifestFile.ToLowerInvariant())
			{
				case ModuleManifest:
					return PackageType.ServerModule;
				case PrismModuleManifest:
					return PackageType.PrismModule;
				case ApplicationsManifest:
					return PackageType.Application;
				case PrerequisiteManifest:
					return PackageType.Prerequisite;
				default:
					return PackageType.Unsupported;
			}
		}
	}
}

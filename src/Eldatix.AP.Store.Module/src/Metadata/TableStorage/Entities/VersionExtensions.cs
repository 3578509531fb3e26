/*
 * Converts versions to fixed-width row-key strings so table rows sort by version.
 */
using System;

namespace Eldatix.AP.Store.Module.Metadata.TableStorage.Entities
{
	internal static class VersionExtensions
	{
		public static string ToRowKey(this Version version)
		{
			return $"{version.Major:D5}.{version.Minor:D5}.{version.Build:D5}.{version.Revision:D5}";
		}

		public static Version FromRowKey(this string version)
		{
			// Version.Parse accepts the zero-padded components.
			return Version.Parse(version);
		}
	}
}

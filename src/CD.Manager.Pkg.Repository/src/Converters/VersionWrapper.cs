/*
 * Keeps a Version and its string form in step: setting either one normalizes the version and
 * regenerates the string from it. Dependency and PackageMetadata use it so that a version string
 * read from JSON or storage and the Version object agree.
 */
using System;
using System.Diagnostics;



namespace Eldatix.CD.Manager.Pkg.Repository.Converters
{
    [DebuggerDisplay("Version {VersionString}")]
    internal class VersionWrapper
	{
		private Version _version;
		private string _versionString;


		public string VersionString
		{
			get => _versionString;
			set => SetVersion(value);
		}


		public Version Version
		{
			get => _version;
			set => SetVersion(value);
		}

		#region Private members


		private void SetVersion(string versionString)
		{
			_version = ParseVersion(versionString);
			_versionString = Version?.ToString();
		}


		private void SetVersion(Version version)
		{
			_version = VersionExtensions.Normalize(version);
			_versionString = _version?.ToString();
		}


		private static Version ParseVersion(string versionString)
		{
			// Null or empty text clears both fields; other text that Version.Parse rejects throws.
			if(string.IsNullOrEmpty(versionString))
				return null;
			return VersionExtensions.Normalize(Version.Parse(versionString));            
		}
		#endregion
	}
}

using System;
using System.IO;
using System.IO.Compression;
using System.Xml;
using System.Xml.Serialization;

using NuGet;


namespace Eldatix.CD.Manager.Pkg.Repository.Helpers
{
	///<summary>
	/// Collection of static helper methods for package meta data.
	/// </summary>
	public static class PackageMetadataHelper
	{
		///<summary>
		/// Attempts to find and return the xml manifest from the specified package.
		/// <para>Returns default(T) if the manifest cannot be found or deserialized into an instance of T.</para>
		///</summary>
		public static T FindManifest<T>(Stream packageStream)
		{
			// Disposing the ZipArchive also disposes packageStream, so callers cannot reuse it
			// afterwards.
			using(var archive = new ZipArchive(packageStream))
			{
				var manifestStream = archive.GetManifestStream();
                if(manifestStream != null)
	                using(manifestStream)
	                {
		                var reader = XmlReader.Create(manifestStream);
		                var serializer = new XmlSerializer(typeof(T));
		                // CanDeserialize checks the root element against T. On a mismatch this
		                // falls through to default instead of throwing.
		                if(serializer.CanDeserialize(reader))
		                    return (T) serializer.Deserialize(reader);
                    }
            }
			return default;
		}


		///<summary>
		/// Attempts to find and return the xml manifest stream from the specified package.
		/// <para>Returns null if the manifest cannot be found.</para>
		///</summary>
		public static Stream FindManifestStream(Stream packageStream)
		{
			using(var archive = new ZipArchive(packageStream))
			{
				var manifestStream = archive.GetManifestStream();
				if(manifestStream != null)
					using(manifestStream)
					{
						// The copy is needed because the entry stream is unusable once the archive
						// is disposed. It is rewound so reading starts at the beginning, and the
						// caller owns and disposes it.
						var memoryStream = new MemoryStream();
						manifestStream.CopyTo(memoryStream);
						memoryStream.Seek(0, SeekOrigin.Begin);
						return memoryStream;
					}
			}
			return null;
		}


		
		///<summary>
		/// Attempts to find and return the xml manifest from the specified <see cref="IPackage"/>.
		/// <para>Returns default(T) if the manifest cannot be found or deserialized into an instance of T.</para>
		///</summary>
		internal static T FindManifest<T>(IPackage nugetPackage)
		{
			// Whatever stream GetStream returns is disposed by the overload above.
			return FindManifest<T>(nugetPackage.GetStream());
        }
	}
}

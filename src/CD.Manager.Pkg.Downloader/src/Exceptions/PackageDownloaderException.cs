using System;
using System.Runtime.Serialization;

namespace Eldatix.CD.Manager.Pkg.Downloader.Exceptions
{
	[Serializable]
	public class PackageDownloaderException : Exception
	{
		public PackageDownloaderException()
		{ }

		public PackageDownloaderException(string message)
			: base(message)
		{ }

		public PackageDownloaderException(string message, Exception innerException)
			: base(message, innerException)
		{ }

		protected PackageDownloaderException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{ }
	}
}

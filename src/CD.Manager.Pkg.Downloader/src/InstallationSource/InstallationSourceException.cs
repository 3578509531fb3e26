/*
 * Exception raised for an installation source that cannot be used; the protected constructor lets
 * it be rebuilt from serialized data, as [Serializable] requires.
 */
using System;
using System.Runtime.Serialization;

namespace Eldatix.CD.Manager.Pkg.Downloader.InstallationSource
{
	[Serializable]
	public class InstallationSourceException : Exception
	{
		public InstallationSourceException()
		{ }

		public InstallationSourceException(string message)
			: base(message)
		{ }

		public InstallationSourceException(string message, Exception innerException)
			: base(message, innerException)
		{ }

		protected InstallationSourceException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{ }

	}
}

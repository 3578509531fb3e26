/*
 * Describes one package: id and version, type, dependencies, file details and startup and
 * auto-update settings. JSON reads of the interface create a PackageMetadata instance and fill it.
 */
using System;
using System.Collections.Generic;

using Eldatix.CD.Manager.Pkg.Repository.Converters;
using Eldatix.CD.Manager.Pkg.Repository.Implementation;

using Newtonsoft.Json;


namespace Eldatix.CD.Manager.Pkg.Repository.Contracts
{
    [JsonConverter(typeof(InterfaceToConcreteConverter<IPackageMetadata, Implementation.PackageMetadata>))]
    public interface IPackageMetadata
	{
		string Id { get; }
		Version Version { get; }
		string IdWithVersion { get; }

		PackageType PackageType { get; }

		IEnumerable<IDependency> Dependencies { get; }

		string FileName { get; }
		/// <summary>
		/// FileSize, FileLastModified and AutoUpdateFrom are the only settable members, so callers
		/// can update them after reading.
		/// </summary>
		long FileSize { get; set; }
		DateTimeOffset? FileLastModified { get; set; }

		int? StartupPriority { get; }

		DateTimeOffset? AutoUpdateFrom { get; set; }
	}
}

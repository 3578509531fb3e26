/*
 * Describes a dependency on a package id within a version range; JSON reads of this interface
 * create a Dependency instance.
 */
using System;

using Eldatix.CD.Manager.Pkg.Repository.Converters;
using Eldatix.CD.Manager.Pkg.Repository.Implementation;

using Newtonsoft.Json;

namespace Eldatix.CD.Manager.Pkg.Repository.Contracts
{
	[JsonConverter(typeof(InterfaceToConcreteConverter<IDependency, Dependency>))]
	public interface IDependency
	{
		string Id { get; }
		Version MinVersion { get; }
		Version MaxVersion { get; }
	}
}

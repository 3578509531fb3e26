/*
 * Builds dependency contract objects through one shared instance, each wrapping an id with
 * optional minimum and maximum versions.
 */
using System;

namespace Eldatix.CD.Manager.Pkg.Repository
{
	public class DependencyFactory
	{
		private DependencyFactory()
		{
		}

		public static DependencyFactory Default { get; } = new DependencyFactory();

		public Contracts.IDependency Create(string id, Version minVersion, Version maxVersion)
		{
			return new Implementation.Dependency(id, minVersion, maxVersion);
		}
	}
}

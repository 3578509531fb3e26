/*
 * Record pairing a module type with an entity type from the Lookups namespace (aliased
 * DataAccessGroups), identified by both an internal int id and a string id; ToString shows
 * EntityType as name and ModuleType as for.
 */
using Eldatix.TorvaNia.Domain.Model;
using DataAccessGroups = Eldatix.TorvaNia.AccessControl.Lookups;

namespace Eldatix.TorvaNia.AccessControl
{
	public class DataAccessGroup : IIdentifyableType, IDbIdentifyableType
	{
		public int InternalId { get; set; }
		public string Id { get; set; }
		public int Order { get; set; }
		public DataAccessGroups.ModuleType ModuleType { get; set; }
		public DataAccessGroups.EntityType EntityType { get; set; }

		public override string ToString()
		{
			return $"DataAccessGroup(name={EntityType},for={ModuleType})";
		}
	}
}

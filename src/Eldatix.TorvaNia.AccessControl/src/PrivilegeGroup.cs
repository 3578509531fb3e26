/*
 * Groups privileges under a PrivilegeGroupCode for one module type and privilege type, with an
 * Order value and the collection of its Privilege rows; ToString shows only the code.
 */
using System.Collections.Generic;

using Eldatix.TorvaNia.AccessControl.Lookups;
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.AccessControl
{
	public class PrivilegeGroup : IIdentifyableType, IDbIdentifyableType
	{
		public int InternalId { get; set; }
		public string Id { get; set; }
		public PrivilegeGroupCode Code { get; set; }
		public int Order { get; set; }
		public ModuleType ModuleType { get; set; }
		public PrivilegeType PrivilegeType { get; set; }
		public virtual ICollection<Privilege> Privileges { get; set; }

		public override string ToString()
		{
			return $"PrivilegeGroup(name={Code})";
		}
	}
}

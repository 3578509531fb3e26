/*
 * Single privilege identified by a PrivilegeCode inside a privilege group, with internal and
 * string ids for both itself and its group; GetPrivilege matches assignments on Code.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Lookups;

namespace Eldatix.TorvaNia.AccessControl
{
	public class Privilege : IIdentifyableType, IDbIdentifyableType
	{
		public int InternalId { get; set; }
		public string Id { get; set; }
		public PrivilegeCode Code { get; set; }
		public PrivilegeGroup PrivilegeGroup { get; set; }
		public string PrivilegeGroupId { get; set; }
		public int PrivilegeGroupInternalId { get; set; }

		public override string ToString()
		{
			return $"Privilege(name={this.Code})";
		}
	}
}

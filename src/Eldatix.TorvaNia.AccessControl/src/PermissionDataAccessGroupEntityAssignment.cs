/*
 * Child row naming one EntityId under a data access group assignment, linked back by internal key,
 * string id and navigation property; the internal key is not serialized.
 */
using System.Runtime.Serialization;

using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.AccessControl
{
	public class PermissionDataAccessGroupEntityAssignment : Entity
	{
		[IgnoreDataMember]
		public int InternalDataAccessGroupAssignmentId { get; set; }
		public string DataAccessGroupAssignmentId { get; set; }
		public virtual PermissionDataAccessGroupAssignment DataAccessGroupAssignment { get; set; }
		public string EntityId { get; set; }
	}
}

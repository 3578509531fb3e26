/*
 * Abstract base for named entities that own an AccessPermissions set, linked through an internal
 * int id, a string id and a navigation property; Name is required.
 */
using System.ComponentModel.DataAnnotations;

using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.AccessControl
{
	public abstract class AccessPermissionsEntity : Entity
	{
		[Required]
		public string Name { get; set; }

		public int InternalAccessPermissionId { get; set; }
		public string AccessPermissionsId { get; set; }
		public virtual AccessPermissions AccessPermissions { get; set; }
	}
}

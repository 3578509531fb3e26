/*
 * ACL entry bound to one shift; EntityId returns ShiftId, so the base Acl sees the shift's string
 * id.
 */
using Eldatix.TorvaNia.Domain.Model.AccessControl;

namespace Eldatix.TorvaNia.AccessControl
{
	public class ShiftAcl : Acl
	{
		public string ShiftId { get; set; }
		public int InternalShiftId { get; set; }
		public virtual Shift Shift { get; set; }
		public override string EntityId => ShiftId;
	}
}

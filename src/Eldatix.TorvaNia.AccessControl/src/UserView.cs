using System;
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.AccessControl
{
	/// <summary>
	/// Daily-use view of a user (table AccessControl.UserView), as devices sign users in.
	/// </summary>
	public class UserView : Entity, IUserCredentials
	{
		public string Name { get; set; }

		public string Password { get; set; }

		public string Email { get; set; }

		public string UserName { get; set; }

		public string UserSurname { get; set; }

		public string Language { get; set; }

		public bool IsLicenceAccepted { get; set; }

		public bool ResetPasswordDuringNextLogin { get; set; }

		public bool IsLocked { get; set; }

		public DateTimeOffset? LockedUntil { get; set; }

		public int InvalidLoginAttempts { get; set; }

		public DateTimeOffset? LastLoginAttempt { get; set; }

		public DateTimeOffset? ValidUntil { get; set; }

		public DateTimeOffset? LastPasswordChangedOn { get; set; }

		public string UserGroupId { get; set; }

		public virtual UserGroupView UserGroup { get; set; }

		public string AccessPermissionsId { get; set; }

		public bool IsAclGenerated { get; set; }
	}
}
